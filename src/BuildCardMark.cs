/*
 * Packs a placed build card and its land into 16 bytes: the card's 12 bytes, then LandID at offset
 * 12; SetBytes reads that layout back from index.
 */
using System;

namespace GameDemo
{
    /// <summary>
    /// A build card placed this round and the land under it.
    /// </summary>
    class BuildCardMark
    {
        public Card buildCardChoosen;
        public int LandID;

        public byte[] GetBytes()
        {
            byte[] bytes = new byte[Length()];
            buildCardChoosen.GetBytes().CopyTo(bytes, 0);
            BitConverter.GetBytes(LandID).CopyTo(bytes, 12);
            return bytes;
        }

        public void SetBytes(byte[] bytes, int index)
        {
            buildCardChoosen = Card.FromBytes(bytes, index);
            LandID = BitConverter.ToInt32(bytes, index + 12);
        }

        /// <summary>
        /// Must equal the card's 12 bytes plus one 4-byte int.
        /// </summary>
        public static int Length()
        {
            return 16;
        }
    }
}
