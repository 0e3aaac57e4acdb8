/*
 * Lets the local player choose how many of each resource card to spend. One row of buttons shows
 * the cards chosen for spending and a second row shows the cards still held; clicking a card moves
 * one unit between the two counts. Setting IsEnd to false opens the board and reloads the held
 * counts from the player, and Update and Draw do nothing while the board is ended. OK ends the
 * board after a short hidden delay, and GetUsedCard then exposes the chosen counts. Resource i is
 * read at offset actionCardNum + buildCardNum, the same offset used for the card textures.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GameDemo;

namespace GameDemo
{
    class BuyLandOperatingBoard
    {
        Texture2D texture;
        Texture2D texture_OK;
        SpriteFont font;

        /// <summary>
        /// Starts true, so a new board stays closed until a caller sets IsEnd to false.
        /// </summary>
        private bool bEnd = true;
        public bool IsEnd
        {
            get { return bEnd; }
            set 
            { 
                bEnd = value;
                // Opening resets the counts, so an unfinished pick from an earlier opening is
                // discarded. Closing leaves the used counts alone for GetUsedCard.
                if (!bEnd)
                {
                    InitCardNum();
                    bReadyEnd = false;
                    time = 0;
                }
            }
        }

        Vector2 position = new Vector2(200, 200);
        /// <summary>
        /// Holds, per resource type, the cards chosen for spending. For each i, used[i] + own[i]
        /// stays equal to what the player held at opening, because clicks only move one unit at a
        /// time between the arrays.
        /// </summary>
        private int[] usedResourceCard = new int[GlobalInfo.sourceCardNum];
        private int[] ownResourceCard = new int[GlobalInfo.sourceCardNum];

        MyButton Button_OK;
        ArrayList ownCardButtonList = new ArrayList();
        ArrayList usedCardButtonList = new ArrayList();

        bool bReadyEnd = false;
        double time = 0;

        public BuyLandOperatingBoard(GameFlow gameFlow)
        {
            texture = GlobalInfo.content.Load<Texture2D>("BuyLandOperatingBoard");
            font = GlobalInfo.content.Load<SpriteFont>("font");
            texture_OK = GlobalInfo.content.Load<Texture2D>("OK");

            Button_OK = new MyButton(texture_OK, null);
            Button_OK.position = new Vector2(position.X + 100, position.Y + 210);
            Button_OK.OnClick = new EventHandler(OnClickOK);

            // This reads GlobalInfo.player, so the player must exist before the board is built.
            InitCardNum();

            int nIdx = GlobalInfo.actionCardNum + GlobalInfo.buildCardNum;
            //由玩家已有花费的牌
            for (int i = 0; i < GlobalInfo.sourceCardNum; i++)
            {
                MyButton button = new MyButton(GlobalInfo.texture_littlecard[i + nIdx], null);
                // Button i sits at X = 270 + 50i and Draw writes its count at 285 + 50i, 15 px to
                // the right. Both lists are built in resource order, so a button's list index is
                // its resource type.
                button.position = new Vector2(position.X + 70 + 50 * i, position.Y + 20);
                button.OnClick = new EventHandler(OnClickUsedCardButton);
                usedCardButtonList.Add(button);
            }


            //玩家手中资源牌
            for (int i = 0; i < GlobalInfo.sourceCardNum; i++)
            {
                MyButton button = new MyButton(GlobalInfo.texture_littlecard[i+nIdx], null);
                button.position = new Vector2(position.X + 70 + 50 * i, position.Y + 110);
                button.OnClick = new EventHandler(OnClickOwnCardButton);
                ownCardButtonList.Add(button);
            }

        }

        public void Update(GameTime gameTime)
        {
            if (bEnd)
                return;

            // After OK the board stays open 0.2 seconds of game time, drawing nothing, before
            // ending.
            if (bReadyEnd)
            {
                if (time < 0.2)
                {
                    time += gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    bEnd = true;
                }
                return;
            }

            Button_OK.Update(gameTime);
            foreach (MyButton button in usedCardButtonList)
            {
                button.Update(gameTime);
            }

            foreach (MyButton button in ownCardButtonList)
            {
                button.Update(gameTime);
            }

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (bEnd || bReadyEnd)
                return;

            //背景
            spriteBatch.Draw(texture, position, new Rectangle(0, 0, texture.Width, texture.Height), Color.White);

            //使用的资源
            foreach (MyButton button in usedCardButtonList)
            {
                button.Draw(gameTime, spriteBatch);
            }
            foreach (MyButton button in ownCardButtonList)
            {
                button.Draw(gameTime, spriteBatch);
            }
            Button_OK.Draw(gameTime, spriteBatch);

            //使用的资源
            for (int i = 0; i < usedResourceCard.Length; i++)
            {
                spriteBatch.DrawString(font, usedResourceCard[i].ToString(), new Vector2(position.X + 85 + i * 50, position.Y + 80), Color.Black);
            }
            //拥有的资源
            for (int i = 0; i < ownResourceCard.Length; i++)
            {
                spriteBatch.DrawString(font, ownResourceCard[i].ToString(), new Vector2(position.X + 85 + i * 50, position.Y + 180), Color.Black);
            }
        }

        /// <summary>
        /// Used counts start at zero and held counts copy the player's current cards, so later
        /// changes to the player are seen only at the next opening.
        /// </summary>
        private void InitCardNum()
        {
            int nIdx = GlobalInfo.actionCardNum + GlobalInfo.buildCardNum;
            for (int i = 0; i < usedResourceCard.Length; i++)
                usedResourceCard[i] = 0;
            for (int i = 0; i < ownResourceCard.Length; i++)
                ownResourceCard[i] = GlobalInfo.player.CardNum[i + nIdx];

        }

        private void OnClickOwnCardButton(object obj, EventArgs e)
        {
            int i = 0;
            // Finds the clicked button's index by reference. An unknown sender leaves i equal to
            // Count, and the click is ignored.
            for (i = 0; i < ownCardButtonList.Count; i++)
            {
                if (ownCardButtonList[i] == obj)
                {
                    break;
                }
            }

            if (i < ownCardButtonList.Count)
            {
                // A held count of 0 blocks the move, so no count goes below zero.
                if (ownResourceCard[i] > 0)
                {
                    ownResourceCard[i]--;
                    usedResourceCard[i]++;
                }
            }
        }

        private void OnClickUsedCardButton(object obj, EventArgs e)
        {
            int i = 0;
            for (i = 0; i < usedCardButtonList.Count; i++)
            {
                if (usedCardButtonList[i] == obj)
                {
                    break;
                }
            }

            if (i < usedCardButtonList.Count)
            {
                // Mirrors OnClickOwnCardButton: one chosen card goes back to the held row, never
                // below zero.
                if (usedResourceCard[i] > 0)
                {
                    ownResourceCard[i]++;
                    usedResourceCard[i]--;
                }
            }
        }

        private void OnClickOK(object obj, EventArgs e)
        {
            // Only flags the end. The counts stay as chosen.
            bReadyEnd = true;
            time = 0;
        }


        /// <summary>
        /// Returns the board's own array, so its values change if the board is opened and used
        /// again.
        /// </summary>
        public int[] GetUsedCard()
        { return usedResourceCard; }
    }
}
