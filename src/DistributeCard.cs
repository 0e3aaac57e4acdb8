/*
 * Adds each player's dealt counts from a message to its hand and keeps this player's share, drawn
 * as nine small cards with +n labels. Setting IsEnd to false restarts the clock, and Update ends
 * the showing once more than two seconds have passed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    /// <summary>
    /// Deals the cards of a type-5 message, 9 counts a player with row i for the player with id
    /// i+1, then shows this player's dealt cards for two seconds.
    /// </summary>
    class DistributeCard
    {
        private SpriteFont font;
        private int[] dealtCardNum = new int[9];
        private double time = 0;

        private bool bEnd = true;
        public bool IsEnd
        {
            get { return bEnd; }
            set
            {
                bEnd = value;
                // Any set resets time, so the two seconds count from then.
                time = 0;
            }
        }

        public DistributeCard(GameFlow gameFlow)
        {
            font = GlobalInfo.content.Load<SpriteFont>("SpriteFont1");
        }

        public void SetRecvData(byte[] data, int index)
        {
            foreach (Player player in GlobalInfo.playerList)
            {
                for (int i = 0; i < 9; i++)
                {
                    // Counts are Int32: player id 2, kind 3 reads at index + (1 * 9 + 3) * 4 =
                    // index + 48.
                    int nNum = BitConverter.ToInt32(data, index + ((player.id - 1) * 9 + i) * 4);
                    player.CardNum[i] += nNum;
                    if (player == GlobalInfo.player)
                        dealtCardNum[i] = nNum;
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            time += gameTime.ElapsedGameTime.TotalSeconds;
            if (time > 2)
                bEnd = true;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            for (int i = 0; i < 9; i++)
            {
                // Steps of 45 pixels from x 250, with each label 55 pixels below its card.
                Vector2 position = new Vector2(250 + i * 45, 280);
                spriteBatch.Draw(GlobalInfo.texture_littlecard[i], position, Color.White);
                spriteBatch.DrawString(font, "+" + dealtCardNum[i], position + new Vector2(5, 55), Color.White);
            }
        }
    }
}
