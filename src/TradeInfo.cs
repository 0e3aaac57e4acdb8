/*
 * Holds one trade offer, made of an id, 18 card counts, and give and want counts, and converts it
 * to and from a flat byte array of ints for sending.
 */
using System;
using System.Text;

namespace GameDemo
{
    public class TradeInfo
    {
        public int nID;
        public int[] nCard;

        public int nGiveCardCnt;
        public int nWantCardCnt;
        public TradeInfo()
        { 
            nCard = new int[18];           
        }
        public byte[] GetBytes()
        {             
                // The layout is nID, the 18 nCard values, nGiveCardCnt, then nWantCardCnt, each 4
                // bytes: (3 + 18) × 4 = 84 bytes.
                byte[] nBytes = new byte[(3 + nCard.Length) * 4];
                int iter = 0;

                byte[] tmpBytes = BitConverter.GetBytes(this.nID);
                Array.Copy(tmpBytes, 0, nBytes, iter, tmpBytes.Length);
                iter += tmpBytes.Length;

                foreach (int i in nCard)
                {
                    tmpBytes = BitConverter.GetBytes(i);
                    Array.Copy(tmpBytes, 0, nBytes, iter, tmpBytes.Length);
                    iter += tmpBytes.Length;
                }

                tmpBytes = BitConverter.GetBytes(this.nGiveCardCnt);
                Array.Copy(tmpBytes, 0, nBytes, iter, tmpBytes.Length);
                iter += tmpBytes.Length;

                tmpBytes = BitConverter.GetBytes(this.nWantCardCnt);
                Array.Copy(tmpBytes, 0, nBytes, iter, tmpBytes.Length);
                iter += tmpBytes.Length;

            return nBytes;
        }
        /// <summary>
        /// Reads the same layout back starting at startIndex. It reads nCard.Length ints, 18 from
        /// the constructor, so 84 bytes are needed from there, and nCard is filled in place.
        /// </summary>
        public void SetBytes(byte[] bytes, int startIndex)
        {
            this.nID = BitConverter.ToInt32(bytes, startIndex);
            startIndex += 4;

            for (int i = 0; i < nCard.Length; i++)
            {
                nCard[i] = BitConverter.ToInt32(bytes, startIndex);

                startIndex += 4;
            }

            this.nGiveCardCnt = BitConverter.ToInt32(bytes, startIndex);
            startIndex += 4;

            this.nWantCardCnt = BitConverter.ToInt32(bytes, startIndex);
        }
    }
}
