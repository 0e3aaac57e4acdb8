using System;

namespace GameDemo
{
    /// <summary>
    /// An action card placed this round, the land under it and the resource cards spent on it.
    /// </summary>
    class ActionCardMark
    {
        public Card actionCardChoosen;
        public int LandID;
        public int moneycardNum;

        public byte[] GetBytes()
        {
            byte[] bytes = new byte[Length()];
            actionCardChoosen.GetBytes().CopyTo(bytes, 0);
            BitConverter.GetBytes(LandID).CopyTo(bytes, 12);
            BitConverter.GetBytes(moneycardNum).CopyTo(bytes, 16);
            return bytes;
        }

        public void SetBytes(byte[] bytes, int index)
        {
            actionCardChoosen = Card.FromBytes(bytes, index);
            LandID = BitConverter.ToInt32(bytes, index + 12);
            moneycardNum = BitConverter.ToInt32(bytes, index + 16);
        }

        public static int Length()
        {
            return 20;
        }
    }
}
