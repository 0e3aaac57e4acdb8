/*
 * Plain data holder with a used flag, a characterType value and a single char. The empty
 * constructor leaves all three at their defaults.
 */
namespace GameDemo
{
    public class Character
    {
        private bool isUsed;
        private characterType chType;
        private char chars;

        public Character()
        { }
        public bool IsUsed
        {
            get { return isUsed; }
            set { isUsed = value; }
        }
       
        public characterType CharaterType
        {
            get { return chType; }
            set { chType = value; }
        }
        public char Chars
        {
            get { return chars; }
            set { chars = value; }
        }



    }
}
