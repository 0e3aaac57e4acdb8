/*
 * Runs the placement phase of a round: the local player picks a card from the operating board's
 * buttons, then clicks the map to leave a mark with that card on the land under the pointer.
 * Picking a card moves the state from Idle to BuildCardChosen or ActionCardChosen according to its
 * index. A map click then turns the held card into a BuildCardMark or ActionCardMark in the
 * player's lists and returns to Idle. Cards 3 and 4 first open the buy-land or support boards,
 * which capture input until closed. The phase ends when the countdown runs out, which unhooks all
 * click handlers.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameDemo;
using System.Collections;

namespace GameDemo
{
    class Step2
    {
        private GameFlow gameFlow;
        private bool bEnd = true;
        public bool IsEnd
        { 
            get { return bEnd; }
            // Setting false arms the round. The handlers are hooked here and unhooked in Update,
            // so clicks only count while the countdown runs.
            set {
                bEnd = value;
                if(!bEnd)
                {
                    timing.StartTiming(20);
                    // Each placement round starts with the clicks set and no marks placed.
                    map.OnClick = OnClickMap;

                    foreach (MyButton cardButton in cardButtonList)
                    {
                        cardButton.OnClick = OnClickCard;

                    }
                    foreach (Player player in GlobalInfo.playerList)
                    {
                        player.buildCardList.Clear();
                        player.actionCardList.Clear();
                    }
                }
            }
        }
        readonly MyMouse mouse = GlobalInfo.mouse;
        Step2State step2State;
        ArrayList cardButtonList = GlobalInfo.operatingBoard.cardButtonList;

        readonly Player myself = GlobalInfo.player;
        CountDown timing;
        /// <summary>
        /// Index of the picked card, matching positions in cardButtonList and CardNum; -1 means no
        /// card is held.
        /// </summary>
        private int nPressCardType = -1;
        BuildCardMark tempbuildCardMark;
        ActionCardMark tempActionCardMark;
        Card tempCard;
        readonly Texture2D[] texture_card = GlobalInfo.texture_card;
        readonly Map map = GlobalInfo.map;
        BuyLandOperatingBoard buyLandOpeartingBoard;
        SupportOperatingBoard supportOperatingBoard;
        /// <summary>
        /// The countdown and both boards are built once and reused every round.
        /// </summary>
        public Step2(GameFlow gameFlow)
        {
            this.gameFlow = gameFlow;
            bEnd = true;
            this.step2State = Step2State.Idle;
            timing = new CountDown(gameFlow, new Vector2(300, 30));
            buyLandOpeartingBoard = new BuyLandOperatingBoard(gameFlow);
            supportOperatingBoard = new SupportOperatingBoard(gameFlow);
        }
        public void Update(GameTime gameTime)
        {
            // On expiry bEnd is set directly rather than through IsEnd, so the setter's round
            // setup does not rerun; GameFlow sees the end on its next Update.
            timing.Update(gameTime);
            if (timing.IsEnd)
            {
                map.OnClick = null;
                foreach (MyButton cardButton in cardButtonList)
                {
                    cardButton.OnClick = null;
                }
                bEnd = true;
            }
            // A right-button release while holding a card drops it and closes both boards without
            // spending anything.
            if (nPressCardType >= 0)
            {
                if (mouse.preRightState == MyMouseState.RightButtonPressed && mouse.curRightState == MyMouseState.RightButtonReleased)
                {
                    this.step2State = Step2State.Idle;
                    nPressCardType = -1;
                    buyLandOpeartingBoard.IsEnd = true;
                    supportOperatingBoard.IsEnd = true;
                }
            }
            if (!buyLandOpeartingBoard.IsEnd)
                buyLandOpeartingBoard.Update(gameTime);
            if (!supportOperatingBoard.IsEnd)
                supportOperatingBoard.Update(gameTime);
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            this.timing.Draw(gameTime, spriteBatch);
            // Only the local player's marks are drawn in this phase.
            foreach (BuildCardMark card in myself.buildCardList)
            {
                card.buildCardChoosen.Draw(gameTime, spriteBatch);
            }
            foreach (ActionCardMark card in myself.actionCardList)
            {
                card.actionCardChoosen.Draw(gameTime, spriteBatch);
            }

            // Only one board draws at a time, the buy-land board first. The held card follows the
            // pointer except while the buy-land board is open.
            if (!buyLandOpeartingBoard.IsEnd)
                buyLandOpeartingBoard.Draw(gameTime, spriteBatch);
            else if (!supportOperatingBoard.IsEnd)
            {
                supportOperatingBoard.Draw(gameTime, spriteBatch);
                this.DrawMouseCard(gameTime, spriteBatch);
            }
            else
                this.DrawMouseCard(gameTime, spriteBatch);
        }
        /// <summary>
        /// The click is resolved to a card index by the button's position in cardButtonList. A
        /// button not in the list, a card with a count of zero or less, or an index past the build
        /// and action cards is ignored. Indices below buildCardNum are build cards, and the rest,
        /// up to buildCardNum + actionCardNum, are action cards. Clicks are ignored unless the
        /// state is Idle, so a second card can't be picked while one is held.
        /// </summary>
        private void OnClickCard(object obj, EventArgs e)
        {
            if (nPressCardType == 3 && !buyLandOpeartingBoard.IsEnd)
                return;
            if (step2State == Step2State.Idle)
            {
                int i = 0;
                for(;i< cardButtonList.Count;i++)
                {
                    if (cardButtonList[i] == obj)
                    {
                        break;
                    }
                }
                if (i == cardButtonList.Count)
                    return;
                if (myself.CardNum[i] <= 0)
                    return;
                if (i >= GlobalInfo.buildCardNum + GlobalInfo.actionCardNum)
                    return;
                nPressCardType = i;
                if (nPressCardType < GlobalInfo.buildCardNum)
                    step2State = Step2State.BuildCardChosen;
                else if (nPressCardType < GlobalInfo.buildCardNum + GlobalInfo.actionCardNum)
                    step2State = Step2State.ActionCardChosen;
                // Picking either of these two cards also opens its board. The buy-land board then
                // blocks both card and map clicks until it closes.
                if (nPressCardType == 3)
                    buyLandOpeartingBoard.IsEnd = false;
                else if (nPressCardType == 4)
                    supportOperatingBoard.IsEnd = false;
            }
        }
        /// <summary>
        /// A click only places a card when one is held and the boards allow it. While the support
        /// board is open, the click is passed to it, and placing continues only if that click
        /// closed the board.
        /// </summary>
        private void OnClickMap(object obj, EventArgs e)
        {
            if (nPressCardType == 3 && !buyLandOpeartingBoard.IsEnd)
                return;
            if (nPressCardType == 4 && !supportOperatingBoard.IsEnd)
            {
                this.supportOperatingBoard.OnClickMap(obj, e);
                if (!supportOperatingBoard.IsEnd)
                    return;
            }
            if (step2State == Step2State.ActionCardChosen || step2State == Step2State.BuildCardChosen)
            {
                if (nPressCardType < 0 || !this.CanLocateCard(mouse.Position))
                {
                    return;
                }
                // One copy of the held card is spent for each mark placed.
                myself.CardNum[nPressCardType]--;
                //firgure out which the player choose,handle the action 
                if (step2State == Step2State.BuildCardChosen)
                {
                    tempbuildCardMark = new BuildCardMark();
                    switch (nPressCardType)
                    {
                        case 0:
                            tempCard = new Card(texture_card[0], CardType.ForestCard, 0);
                            tempbuildCardMark.buildCardChoosen = tempCard;
                            break;
                        case 1:
                            tempCard = new Card(texture_card[1], CardType.ManufacturingCard, 1);
                            tempbuildCardMark.buildCardChoosen = tempCard;
                            break;
                        case 2:
                            tempCard = new Card(texture_card[2], CardType.PowerStationCard, 2);
                            tempbuildCardMark.buildCardChoosen = tempCard;
                            break;
                        default:
                            return;
                    }
                    // The mark records both the drawn position and the land under the pointer,
                    // which is -1 if no district contains it.
                    tempbuildCardMark.buildCardChoosen.position = GlobalInfo.mouse.Position;
                    tempbuildCardMark.LandID = GetLandID(GlobalInfo.mouse.Position);
                    myself.buildCardList.Add(tempbuildCardMark);
                    this.step2State = Step2State.Idle;              
                    nPressCardType = -1;

                }
                else if (step2State == Step2State.ActionCardChosen)
                {
                    tempActionCardMark = new ActionCardMark();
                    switch (nPressCardType)
                    {
                        case 3:
                            tempCard = new Card(texture_card[3], CardType.BuyLandCard, 3);
                            tempActionCardMark.actionCardChoosen = tempCard;
                            // The resource cards chosen on the board pay for the land and leave the hand.
                            int[] usedCard = buyLandOpeartingBoard.GetUsedCard();
                            for (int j = 0; j < usedCard.Length; j++)
                            {
                                tempActionCardMark.moneycardNum += usedCard[j];
                                // Resource cards sit after the build and action cards in CardNum.
                                // With buildCardNum and actionCardNum each 3, usedCard[1] = 2 adds
                                // 2 to moneycardNum and takes 2 from CardNum[7].
                                myself.CardNum[GlobalInfo.buildCardNum + GlobalInfo.actionCardNum + j] -= usedCard[j];
                            }
                            break;
                        case 4:
                            tempCard = new Card(texture_card[4], CardType.SupportCard, 4);
                            tempActionCardMark.actionCardChoosen = tempCard;
                            break;
                        case 5:
                            tempCard = new Card(texture_card[5], CardType.ResourceTransferCard, 5);
                            tempActionCardMark.actionCardChoosen = tempCard;
                            break;
                        default:
                            return;
                    }
                    tempActionCardMark.actionCardChoosen.position = GlobalInfo.mouse.Position;
                    tempActionCardMark.LandID = GetLandID(GlobalInfo.mouse.Position);
                    myself.actionCardList.Add(tempActionCardMark);
                    this.step2State = Step2State.Idle;
                    nPressCardType = -1;

                }
            }            
        }
        /// <summary>
        /// CanLocateCard function judge whether the mouse position  can locate the placerector
        /// </summary>
        /// <param name="position"> mouse position</param>
        /// <returns>canlocated or not</returns>
        private bool CanLocateCard(Vector2 position)
        {
            return true;
        }
        /// <summary>
        /// Returns the landID of the first district in GlobalInfo.districts that contains the
        /// point, or -1 when none does; Step2 uses it to tag each placed mark.
        /// </summary>
        internal static int GetLandID(Vector2 position)
        {
            foreach (District district in GlobalInfo.districts)
            {
                if (district.isInDistrict(position))
                    return district.landID;
            }
            return -1;
        }
        /// <summary>
        /// Draws the held card's whole texture at the pointer at 70% scale, so the player sees what
        /// the next map click will place.
        /// </summary>
        private void DrawMouseCard(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (nPressCardType >= 0)
            {
                spriteBatch.Draw(texture_card[nPressCardType], mouse.Position, new Rectangle(0, 0, texture_card[nPressCardType].Width, texture_card[nPressCardType].Height), Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
            }
        }
    }
}
