using System;
using System.Text;

namespace Utility
{
    /// <summary>
    /// Ints and text in messages, little-endian as BitConverter writes them here.
    /// </summary>
    public class ByteUtil
    {
        public static byte[] int32Tobytes(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static int bytesToint32(byte[] bytes)
        {
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// The UTF-8 text from start up to end.
        /// </summary>
        public static string bytes2string(byte[] bytes, int start, int end)
        {
            return Encoding.UTF8.GetString(bytes, start, end - start);
        }
    }
}
