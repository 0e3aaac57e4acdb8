/*
 * Removes the last character of a string, as a backspace would: every character except the final
 * one is copied into a new string.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GameDemo
{
    class SubStringHelper
    {
        public static string BackSpaceString(string stringToBackSpace)
        {
            Regex chinese_reg = new Regex("[一-龥]+", RegexOptions.Compiled); 
            char[] c_arr = stringToBackSpace.ToCharArray();
            StringBuilder newStr = new StringBuilder();
            int nByte = 0;
            // The loop stops one short of the end, so an empty or one-character string gives an
            // empty result.
            for (int i = 0; i < c_arr.Length - 1; i++)
            { 
                if(chinese_reg.IsMatch(c_arr[i].ToString()))
                {
                    newStr.Append(c_arr[i]);
                    nByte += 2;
                }
                else
                {
                    newStr.Append(c_arr[i]);
                    nByte+=1;
                }              

            }
            return newStr.ToString();
        }
    }
}
