using System;

namespace GameDemo
{
    /// <summary>
    /// The hand and the land each player starts with, as the server sends them.
    /// </summary>
    class InitGameData
    {
        private static readonly short[] startCards = { 2, 2, 2, 2, 2, 2, 3, 3, 3 };
        private static readonly int[] startDistricts = { 0, 5, 27 };

        /// <summary>
        /// 18 bytes: the count of each of the 9 card kinds as Int16.
        /// </summary>
        public static byte[] GetCard(int playerID)
        {
            byte[] cards = new byte[18];
            for (int i = 0; i < startCards.Length; i++)
            {
                BitConverter.GetBytes(startCards[i]).CopyTo(cards, 2 * i);
            }
            return cards;
        }

        public static int GetDistrict(int playerID)
        {
            return startDistricts[playerID - 1];
        }
    }
}
