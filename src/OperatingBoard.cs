/*
 * Draws the main table. The local player's nine cards appear as buttons along the bottom with the
 * counts held, and face-down cards with counts appear for playerList[1] on the left and
 * playerList[2] on the right. Every player's panel is drawn last, on top. Update passes the frame
 * to the card buttons and then to each player. Draw expects at least three players and nine card
 * counts each.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameDemo;
using Utility;
using Microsoft.Xna.Framework.Content;

namespace GameDemo
{
    class OperatingBoard
    {
        /// <summary>
        /// InitCardList reads this array, so the textures must be loaded before construction.
        /// </summary>
        private readonly Texture2D[] texture_card = GlobalInfo.texture_card;
        private Texture2D[] other2PlayerCards;
        private Vector2 []cardPosition;
        private Vector2[] cardPosition2;
        public ArrayList cardButtonList;
        public SpriteFont font;
        public Player player1;
        public Player player2;

        public OperatingBoard()
        {
            font = GlobalInfo.content.Load<SpriteFont>("Font");
            // One back texture per opponent card slot. InitCardList loads the same asset into all
            // nine.
            other2PlayerCards = new Texture2D[9];
            InitCardList();
            initPosition();
        }
        public void Update(GameTime gameTime)
        {
            //卡的点击以及取用
            foreach (MyButton button in cardButtonList)
            {
                button.Update(gameTime);
            }

            foreach (Player player in GlobalInfo.playerList)
            {
                player.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //画手中的牌
            foreach (MyButton button in cardButtonList)
            {
                button.Draw(gameTime, spriteBatch);
            }

            //画玩家0手中有的牌的数量
            for (int i = 0; i < 9; i++)
            {
                // The nine buttons are the hand in card order, so button i labels CardNum[i], 45
                // px right of and 70 px below the card.
                MyButton p0Card = (MyButton)cardButtonList[i];

                spriteBatch.DrawString(font, GlobalInfo.player.CardNum[i].ToString(), new Vector2(p0Card.position.X + 45, p0Card.position.Y + 70), Color.Red);
            }

            //画玩家1的牌和牌的数量
            for (int i = 0; i < 9; i++)
            {
                // Read again on every frame, so the field follows whichever player is at that
                // index.
                player1 = (Player)GlobalInfo.playerList[1];
                spriteBatch.Draw(other2PlayerCards[i], cardPosition[i], Color.White);
                spriteBatch.DrawString(font, player1.CardNum[i].ToString(), new Vector2(cardPosition[i].X + 28, cardPosition[i].Y + 40), Color.Red);
            }
            // 玩家2
            for (int i = 0; i < 9; i++)
            {
                player2 = (Player)GlobalInfo.playerList[2];
                spriteBatch.Draw(other2PlayerCards[i], cardPosition2[i], Color.White);
                spriteBatch.DrawString(font, player2.CardNum[i].ToString(), new Vector2(cardPosition2[i].X + 28, cardPosition2[i].Y + 40), Color.Red);
            }
            //玩家信息框展示
            foreach (Player player in GlobalInfo.playerList)
            {
                player.Draw(gameTime, spriteBatch);
            }

        }


        /// <summary>
        /// 初始换手牌
        /// </summary>
        private void InitCardList()
        {
            cardButtonList = new ArrayList();
            MyButton button;
            // Every card is spaced by texture 1's width plus a 3 px gap. Card i sits at X = 90 + i
            // * (width + 3), so with a width of 60, card 2 is at 216.
            float width = texture_card[1].Width;
            for (int i = 0; i < 9; i++)
            {
                button = new MyButton(texture_card[i], null);
                button.position = new Vector2(90 + width * i + 3 * i, 595);
                cardButtonList.Add(button);
            }
            for (int i = 0; i < 9; i++)//其它玩家卡牌背面
            {

                other2PlayerCards[i] = GlobalInfo.content.Load<Texture2D>("little card/card1");
            }
        }

        //初始化另外两位玩家的牌的位置
        private void initPosition()
        {
            // Cards 0 to 4 go in a column at X = 5 with Y = 110, 173, 236, 299, 362. Cards 5 to 8
            // go at X = 46, restarting at Y = 110, each 63 px apart.
            cardPosition = new Vector2[9];
            cardPosition[0].X = 5;
            cardPosition[0].Y = 110;
            cardPosition[1].X = 5;
            cardPosition[1].Y = cardPosition[0].Y + 63;
            cardPosition[2].X = 5;
            cardPosition[2].Y = cardPosition[1].Y + 63;
            cardPosition[3].X = 5;
            cardPosition[3].Y = cardPosition[2].Y + 63;
            cardPosition[4].X = 5;
            cardPosition[4].Y = cardPosition[3].Y + 63;
            cardPosition[5].X = 46;
            cardPosition[5].Y = 110;
            cardPosition[6].X = 46;
            cardPosition[6].Y = cardPosition[0].Y + 63;
            cardPosition[7].X = 46;
            cardPosition[7].Y = cardPosition[1].Y + 63;
            cardPosition[8].X = 46;
            cardPosition[8].Y = cardPosition[2].Y + 63;

            cardPosition2 = new Vector2[9];

            // The right-hand opponent uses the same layout moved 810 px right, with columns at X =
            // 815 and 856.
            for (int i = 0; i < 9; i++)
            {
                cardPosition2[i].X = cardPosition[i].X + 810;
                cardPosition2[i].Y = cardPosition[i].Y;
            }



        }

    }
}
