/*
 * Runs the dealing phase at the end of a round and checks whether the game has ended. When armed,
 * the host (the side with a GlobalInfo.server) builds and sends the card counts and applies them
 * locally, while other clients wait for the message tagged 5. After the data arrives,
 * DistributeCard runs until it ends, which ends this phase. Once every district has an owner, the
 * player with the most land is named winner and an end screen replaces the phase.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameDemo;

namespace GameDemo
{
    class Step4
    {
        private bool bRecvData = false;
        private bool bEnd = true;
        public bool IsEnd
        {
            get { return bEnd; }
            set 
            { 
                bEnd = value;
                // Clearing IsEnd resets the dealing state through Start. Update sets bEnd directly
                // when done, so Start does not rerun.
                if (!bEnd)
                    Start();
            }
        }
        private bool allEnd = false;
        public bool AllEnd
        {
            get
            {
                return allEnd;
            }
            set
            {
                allEnd = value;
            }
        }
        private GameFlow gameFlow;
        private DistributeCard distributeCard;
        private Vector2 position;

        private Texture2D endTexture;
        private SpriteFont font;
        private int winerNum;
        private string winStringShow;

        public Step4(GameFlow gameFlow)
        {
            winerNum = -1;
            font = GlobalInfo.content.Load<SpriteFont>(@"SpriteFont1");
            endTexture = GlobalInfo.content.Load<Texture2D>(@"wait");
            this.gameFlow = gameFlow;
            distributeCard = new DistributeCard(gameFlow);
            position = new Vector2(30, 50);
        }
        public void Update(GameTime gameTime)
        {
            // The winner check runs first each frame. Once a winner exists, dealing stops and
            // allEnd is set, but bEnd is not set in that branch, so GameFlow keeps this phase
            // active.
            isGameEnd();
            if (winerNum == -1)
            {
                if (!bRecvData)
                {
                    RecvData();
                }
                else
                {
                    if (distributeCard.IsEnd)
                        bEnd = true;
                    else
                        distributeCard.Update(gameTime);
                }
            }
            else
            {
                allEnd = true;
            }
        }

        public void Draw(GameTime gameTime,SpriteBatch spriteBatch)
        {
            // The end screen takes precedence; the deal is drawn only while this phase is running.
            if (allEnd)
                this.EndDraw(gameTime, spriteBatch);
            else if(!bEnd)
                distributeCard.Draw(gameTime, spriteBatch);
        }

        private void RecvData()
        {
            byte[] recvData = GlobalInfo.client.ReceiveMessge();
            if (null == recvData)
                return;
            int nIter = 0;

            // Only a message starting with tag 5 counts, and its payload after the tag goes to
            // DistributeCard.
            if (recvData[nIter] != 5)
                return;
            ++nIter;
            
            distributeCard.SetRecvData(recvData, nIter);

            bRecvData = true;                
        }
        /// <summary>
        /// Returns early while any of the first 30 districts has ownerID -1. Otherwise the player
        /// with strictly the largest ownLandNum wins, so a tie goes to the lower playerList index.
        /// </summary>
        private void isGameEnd()
        {
            //judge all land have owner
            //judge player's num of land than other
            //set the winerNum
            if (winerNum >= 0)
                return;
            int maxLandNum = 0;
            int i = 0;
            for (; i < 30; i++)
            {
                if (GlobalInfo.districts[i].ownerID == -1)
                    return;
            }
            for (i = 0; i < GlobalInfo.playerList.Count; i++)
            {
                Player ply = (Player)GlobalInfo.playerList[i];
                if(ply.ownLandNum > maxLandNum)
                {
                    maxLandNum = ply.ownLandNum;
                    winerNum = i;
                }
            }
            winStringShow = ((Player)GlobalInfo.playerList[winerNum]).name + " win!";
        }
        private void EndDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(endTexture, position, new Rectangle(0, 0, endTexture.Width, endTexture.Height),
                    Color.White, 0f, new Vector2(0.0f, 0.0f), 1.0F, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, winStringShow, position + new Vector2(endTexture.Width / 2, endTexture.Height / 2), Color.Black);
        }

        private void Start()
        {
            bRecvData = false;
            distributeCard.IsEnd = false;
            if (GlobalInfo.server != null)
            {
                SendDistributeCardInfo();
            }
        }

        /// <summary>
        /// The message is tag byte 5 followed by a 3 by 9 grid of ints in row order, one row per i.
        /// With 4-byte ints this fills 1 + 27 × 4 = 109 bytes of the 1024 sent.
        /// </summary>
        private void SendDistributeCardInfo()
        {
            int[,] distributeCardNum = InitDistributeCardNum();
            byte[] localData = new byte[1024];
            byte[] tmpByte;
            int nIter = 0;
            //start flag
            localData[0] = 5;
            ++nIter;
            //build
            for (int i = 0; i < 3; i++)
            {
                //action 
                for (int j = 0; j < 9; j++)
                {
                    tmpByte = BitConverter.GetBytes(distributeCardNum[i, j]);
                    Array.Copy(tmpByte, 0, localData, nIter, tmpByte.Length);
                    nIter += tmpByte.Length;                    
                }

            }
            GlobalInfo.client.SendMessge(localData);
            // The server relays it to the others only, so the host deals its own here.
            distributeCard.SetRecvData(localData, 1);
            bRecvData = true;
        }
        /// <summary>
        /// Gives each of the 27 entries the same count of 2.
        /// </summary>
        private int[,] InitDistributeCardNum()
        {
            int[,] distributeCardNum = new int[3, 9];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 9; j++)
                    distributeCardNum[i, j] = 2;
            }
            return distributeCardNum;
        }
    }
}
