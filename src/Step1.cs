/*
 * Runs the timed card trading phase between the local player, index 0 in playerList, and the
 * opponents at indices 1 and 2. Clicking card buttons builds an offer of up to four cards to give
 * and four to want. Each change is sent through GlobalInfo.client, and each Update reads one
 * incoming message that may replace an opponent's offer or confirm a trade. Per opponent, the
 * match button steps through Ready, WaitForConfirm and WaitForTrade. Cards change hands only after
 * both sides confirm mirrored offers. Setting IsEnd to false starts the countdown whose end closes
 * the phase.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameDemo
{
    class Step1
    {
        /// <summary>
        /// Offer arrays hold give counts at 0 to 8 and want counts at 9 to 17. The literal 18 used
        /// throughout equals 2 * nCardType.
        /// </summary>
        const int nCardType = 9;

        private GameFlow gameFlow;

        public readonly ContentManager content = GlobalInfo.content;
        public readonly MyMouse mouse = GlobalInfo.mouse;
        CountDown timeCountDown;

        Texture2D texture;
        SpriteFont font;
        Texture2D texture_match;
        Texture2D texture_trade;
        Texture2D texture_cancel;

        private bool bEnd = true;
        public bool IsEnd
        {
            get { return bEnd; }
            set 
            {
                bEnd = value;
                // Opening only restarts the countdown. Offers and statuses carry over.
                if (!bEnd)
                    timeCountDown.StartTiming(300);
            }
        }

        ArrayList buttonList;
        /// <summary>
        /// Holds 26 buttons: 0 to 8 pick a card to give, 9 to 17 pick a card to want, 18 to 21 show
        /// the given cards and 22 to 25 the wanted ones. OnClickCard depends on this order.
        /// </summary>
        ArrayList cardList;
        /// <summary>
        /// Entry 0 is the local offer. Entries 1 and 2 hold the last offer received from each
        /// opponent.
        /// </summary>
        ArrayList tradeInfoList;
        /// <summary>
        /// Entry i - 1 is the local side toward opponent i, and entry i + 1 is what opponent i has
        /// told us. So opponent 1 uses entries 0 and 2, and opponent 2 uses entries 1 and 3.
        /// </summary>
        ArrayList tradeStatusList;
        private Vector2 position = new Vector2(30, 50);
        private readonly ArrayList playerList = GlobalInfo.playerList;
        private readonly Texture2D[] texture_littlecard = GlobalInfo.texture_littlecard;

        /// <summary>
        /// Ready means the offers do not mirror. WaitForConfirm means they mirror and the trade
        /// button shows. WaitForTrade means that side has confirmed; locally the button then shows
        /// cancel.
        /// </summary>
        private enum TradeStatus : Byte
        {
            Ready,
            WaitForConfirm,
            WaitForTrade
        }

        public Step1(GameFlow gameFlow)
        {
            this.gameFlow = gameFlow;
            texture = content.Load<Texture2D>("tradeBoard");
            font = content.Load<SpriteFont>("SpriteFont1");
            texture_match = content.Load<Texture2D>("match");
            texture_trade = content.Load<Texture2D>("trade");
            texture_cancel = content.Load<Texture2D>("cancel");

            buttonList = new ArrayList();
            MyButton button;
            for (int i = 0; i < 2; i++)
            {
                button = new MyButton(texture_match, null);
                button.position = new Vector2(210 + 390 * i, 310);
                button.OnClick = new EventHandler(OnClickTradeButton);
                buttonList.Add(button);
            }

            tradeStatusList = new ArrayList();
            for (int i = 0; i < 4; i++)
                tradeStatusList.Add(TradeStatus.Ready);

            InitCardList();
            InitTradeInfoList();

            timeCountDown = new CountDown(gameFlow, new Vector2(400, 6));

        }

        public void Update(GameTime gameTime)
        {
            if (bEnd)
                return;

            timeCountDown.Update(gameTime);
            // An expired countdown closes the phase before this frame's message or clicks are
            // handled.
            if (timeCountDown.IsEnd)
            {
                bEnd = true;
                return;
            }

            UpdateTradeInfo();

            foreach (MyButton button in buttonList)
            {
                button.Update(gameTime);
            }

            foreach (MyButton button in cardList)
            {
                button.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, position, new Rectangle(0, 0, texture.Width, texture.Height), Color.White);

            for (int i = 1; i < 3; i++)
            {
                // Opponent names head their columns at X = 210 and 600, above their buttons.
                spriteBatch.DrawString(font, ((Player)playerList[i]).name, new Vector2(210 + (i - 1) * 390, 75), Color.Black);
            }

            foreach (MyButton button in buttonList)
            {
                button.Draw(gameTime, spriteBatch);
            }

            foreach (MyButton button in cardList)
            {
                button.Draw(gameTime, spriteBatch);
            }

            DrawCardNum(spriteBatch);
            DrawTradeCard(spriteBatch);

            timeCountDown.Draw(gameTime, spriteBatch);
        }

        private void InitCardList()
        {
            cardList = new ArrayList();

            //初始玩家手牌
            MyButton button;
            // The step is about 37.8 px, so give button 8 sits near X = 382 and the want row
            // starts at 460.
            float distance = 255 / 6.75f;
            for (int i = 0; i < nCardType; i++)
            {
                button = new MyButton(texture_littlecard[i], null);
                button.position = new Vector2(80 + i*distance, 500);
                button.OnClick = new EventHandler(OnClickCard);
                cardList.Add(button);
            }

            //初始置换牌
            for (int i = 0; i < nCardType; i++)
            {
                button = new MyButton(texture_littlecard[i], null);
                button.position = new Vector2(460 + i * distance, 500);
                button.OnClick = new EventHandler(OnClickCard);
                cardList.Add(button);
            }

            //交换出的牌
            for (int i = 0; i < 4; i++)
            {
                // The slots start hidden. DrawTradeCard sets their texture and visibility from the
                // local offer each frame.
                button = new MyButton(texture_littlecard[i], null);
                button.position = new Vector2(120 + i * 60, 380);
                button.OnClick = new EventHandler(OnClickCard);
                button.IsHide = true;
                cardList.Add(button);
            }

            //交换入的牌
            for (int i = 0; i < 4; i++)
            {
                button = new MyButton(texture_littlecard[i], null);
                button.position = new Vector2(500 + i * 60, 380);
                button.OnClick = new EventHandler(OnClickCard);
                button.IsHide = true;
                cardList.Add(button);
            }
        }

        private void InitTradeInfoList()
        {
            tradeInfoList = new ArrayList();

            TradeInfo tradeInfo;
            for (int i = 0; i < 3; i++)
            {
                tradeInfo = new TradeInfo();
                tradeInfo.nID = ((Player)playerList[i]).id;
                tradeInfo.nGiveCardCnt = tradeInfo.nWantCardCnt = 0;
                tradeInfoList.Add(tradeInfo);
            }
        }

        private void OnClickCard(object obj, EventArgs e)
        {
            int i = 0;
            for (i = 0; i < cardList.Count;i++)
            {
                if (cardList[i] == obj)
                {
                    break;
                }
            }
            if (i == cardList.Count)
                return;

            TradeInfo tradeInfo = (TradeInfo)tradeInfoList[0];
            Player player = (Player)playerList[0];

            // A give pick needs a free slot and a card of that type not yet offered. Holding 2 of
            // a type with 2 already offered, the click is refused.
            if (i < nCardType)
            {
                if (tradeInfo.nGiveCardCnt >= 4)
                    return;

                if (player.CardNum[i] - tradeInfo.nCard[i] <= 0)
                    return;

                tradeInfo.nGiveCardCnt++;
                tradeInfo.nCard[i]++;
            }
            else if (i < 18)
            {
                if (tradeInfo.nWantCardCnt >= 4)
                    return;

                tradeInfo.nWantCardCnt++;
                tradeInfo.nCard[i]++;
            }
            else if (i < 22)
            {
                // Clicking give slot k = i - 18 removes the card shown there. Slots are filled in
                // type order, so the loop sums type counts until they reach k + 1, and j stops one
                // past the type holding the slot. With give counts 2, 0, 1 and slot 2, the sums
                // run 2, 2, 3, j ends at 3, and type 2 loses one card.
                int nSum = 0;
                int j;
                for (j = 0; j < nCardType && nSum < i - 18 + 1; j++)
                    nSum += tradeInfo.nCard[j];
                if (j == 0)
                    return;

                tradeInfo.nCard[j-1]--;
                tradeInfo.nGiveCardCnt--;
            }
            else if (i < 26)
            {
                // Same search over the want half: slot k = i - 22 needs a sum of k + 1, written as
                // i - 21.
                int nSum = 0;
                int j;
                for (j = nCardType; j < 18 && nSum < i - 21; j++)
                    nSum += tradeInfo.nCard[j];
                if (j == nCardType)
                    return;
                tradeInfo.nCard[j-1]--;
                tradeInfo.nWantCardCnt--;
            }

            // Any change can make or break a mirror with either opponent, so statuses are
            // recomputed. The offer is then sent with the negated id, which receivers treat as an
            // offer update.
            UpdateTradeButton();
            SendTradeInfo(-tradeInfo.nID);
        }

        private void OnClickTradeButton(object obj, EventArgs e)
        {
            TradeInfo tradeInfo = (TradeInfo)tradeInfoList[0];

            int i;
            // i is the opponent index, 1 or 2, and matches tradeInfoList[i] and status entries i -
            // 1 and i + 1.
            for (i = 1; i <= buttonList.Count; i++)
            {
                if (buttonList[i-1] == obj)
                {
                    break;
                }
            }
            if (i > buttonList.Count)
                return;

            if (TradeStatus.Ready == (TradeStatus)tradeStatusList[i - 1])
            {
                // A match copies the opponent's offer into ours, mirrored: their give becomes our
                // want and their want our give, with the totals swapped. CanTrade then holds for
                // this opponent.
                if (CanMatch(i))
                {
                    TradeInfo tradeInfo2 = (TradeInfo)tradeInfoList[i];
                    for (int j = 0; j < nCardType; j++)
                        tradeInfo.nCard[j + nCardType] = tradeInfo2.nCard[j];
                    for (int j = nCardType; j < 18; j++)
                        tradeInfo.nCard[j - nCardType] = tradeInfo2.nCard[j];
                    tradeInfo.nGiveCardCnt = tradeInfo2.nWantCardCnt;
                    tradeInfo.nWantCardCnt = tradeInfo2.nGiveCardCnt;

                    ((MyButton)obj).Release_Texture = texture_trade;
                    tradeStatusList[i - 1] = TradeStatus.WaitForConfirm;
                    // The offer changed, so a match with the other opponent holds no more.
                    UpdateTradeButton();
                    SendTradeInfo(-tradeInfo.nID);
                }
            }
            else if (TradeStatus.WaitForConfirm == (TradeStatus)tradeStatusList[i - 1])
            {
                // If the opponent already confirmed, the trade runs now. Example: A confirms first
                // and waits. B receives this and marks A's remote entry WaitForTrade. When B
                // confirms, B trades and sends its confirmation, which makes A trade in
                // RecvTradeInfo.
                if (TradeStatus.WaitForTrade == (TradeStatus)tradeStatusList[i + 1])
                {
                    Trade(i);
                    UpdateTradeButton();
                }
                else
                {
                    ((MyButton)obj).Release_Texture = texture_cancel;
                    tradeStatusList[i - 1] = TradeStatus.WaitForTrade;
                }

                // A positive type is the opponent's id, so only that opponent acts on this
                // confirmation.
                SendTradeInfo(((Player)playerList[i]).id);
            }
            else
            {
                ((MyButton)obj).Release_Texture = texture_trade;
                // Cancel withdraws the confirmation. The offer is resent as an update, so the
                // opponent sets our remote entry back to Ready.
                tradeStatusList[i-1] = TradeStatus.WaitForConfirm;
                SendTradeInfo(-tradeInfo.nID);
            }
        }

        private void DrawCardNum(SpriteBatch spriteBatch)
        {
            float distance = 255 / 6.75f;
            for (int i = 0; i < nCardType; i++)
            {
                // Shows how many cards of each type remain after the current offer, 15 px right of
                // the button.
                spriteBatch.DrawString(font, (((Player)playerList[0]).CardNum[i] - ((TradeInfo)tradeInfoList[0]).nCard[i]).ToString(), 
                    new Vector2(95 + i * distance, 560), Color.Black);
            }
            
        }

        private void DrawTradeCard(SpriteBatch spriteBatch)
        {
            float distance = 0;
            Vector2 position = new Vector2(60, 160);

            TradeInfo tradeInfo;
            for (int i = 1; i < 3; i++)
            {
                tradeInfo = (TradeInfo)tradeInfoList[i];
                // An opponent's cards spread over 140 px, so four cards step 35 px (60, 95, 130,
                // 165 for opponent 1). A zero count gives an infinite float step, but then every
                // entry of that half is 0 and nothing is drawn.
                distance = 140f / tradeInfo.nGiveCardCnt;
                position.X = (i-1) * 390 + 60;
                for (int j = 0; j < nCardType; j++)
                {
                    for (int k = 0; k < tradeInfo.nCard[j]; k++)
                    {
                        spriteBatch.Draw(texture_littlecard[j], position, Color.White);
                        position.X += distance;
                    }
                }

                distance = 140f / tradeInfo.nWantCardCnt;
                position.X = (i - 1) * 390 + 260;
                for (int j = nCardType; j < 18; j++)
                {
                    for (int k = 0; k < tradeInfo.nCard[j]; k++)
                    {
                        spriteBatch.Draw(texture_littlecard[j - nCardType], position, Color.White);
                        position.X += distance;
                    }
                }
            }

            tradeInfo = (TradeInfo)tradeInfoList[0];
            int nCount = 0;
            // Fills give slots 18 to 21 in type order, one per offered card, and hides the rest.
            // OnClickCard follows the same order to find a slot's card.
            for (int j = 0; j < nCardType; j++)
            {
                for (int k = 0; k < tradeInfo.nCard[j]; k++)
                {
                    ((MyButton)cardList[nCount + 18]).Release_Texture = texture_littlecard[j];
                    ((MyButton)cardList[nCount + 18]).IsHide = false;
                    nCount++;
                }
            }
            for (int j = nCount; j < 4; j++)
            {
                ((MyButton)cardList[j + 18]).IsHide = true;
            }

            nCount = 0;
            for (int j = 0; j < nCardType; j++)
            {
                for (int k = 0; k < tradeInfo.nCard[j + nCardType]; k++)
                {
                    ((MyButton)cardList[nCount + 18 + 4]).Release_Texture = texture_littlecard[j];
                    ((MyButton)cardList[nCount + 18 + 4]).IsHide = false;
                    nCount++;
                }
            }
            for (int j = nCount; j < 4; j++)
            {
                ((MyButton)cardList[j + 18 + 4]).IsHide = true;
            }
            
        }

        private bool CanMatch(int nPlayerID)
        {
            TradeInfo tradeInfo2 = (TradeInfo)tradeInfoList[nPlayerID];
            Player player = (Player)playerList[0];

            if ((tradeInfo2.nGiveCardCnt == 0) || (tradeInfo2.nWantCardCnt == 0))
                return false;

            //检查是想换的牌是否都存在与与playerlist[0]
            for (int i = nCardType; i < 18; i++)
            {
                // Every card the opponent wants must be in our hand in enough copies for the
                // mirrored offer.
                if (tradeInfo2.nCard[i] > player.CardNum[i-nCardType])
                    return false;
            }

            return true;
        }

        private bool CanTrade(int nPlayerID)
        {
            TradeInfo tradeInfo2 = (TradeInfo)tradeInfoList[nPlayerID];
            TradeInfo tradeInfo  = (TradeInfo)tradeInfoList[0];

            // Both offers must be complete and exact mirrors type by type: their give equals our
            // want, and their want equals our give.
            if (tradeInfo2.nGiveCardCnt == 0 || tradeInfo2.nWantCardCnt == 0 || tradeInfo.nGiveCardCnt == 0 || tradeInfo.nWantCardCnt == 0)
                return false;

            for (int i = 0; i < nCardType; i++)
            {
                if (tradeInfo2.nCard[i] != tradeInfo.nCard[i+nCardType])
                    return false;
            }
            for (int i = nCardType; i < 18; i++)
            {
                if (tradeInfo2.nCard[i] != tradeInfo.nCard[i-nCardType])
                    return false;
            }

            return true;
        }

        private void Trade(int nPlayerID)
        {
            Player player = (Player)playerList[0];
            TradeInfo tradeInfo = (TradeInfo)tradeInfoList[0];

            for (int i = 0; i < nCardType; i++)
            {
                // Adds wanted cards and removes given ones. Giving 2 of type 0 for 1 of type 3
                // lowers CardNum[0] by 2 and raises CardNum[3] by 1.
                player.CardNum[i] += tradeInfo.nCard[i + nCardType] - tradeInfo.nCard[i];
            }

            // Both offers and both status entries for this opponent are cleared, so the next trade
            // starts from Ready.
            for (int i = 0; i < 18; i++)
                tradeInfo.nCard[i] = 0;
            tradeInfo.nWantCardCnt = tradeInfo.nGiveCardCnt = 0;


            TradeInfo tradeInfo2 = (TradeInfo)tradeInfoList[nPlayerID];
            for (int i = 0; i < 18; i++)
                tradeInfo2.nCard[i] = 0;
            tradeInfo2.nWantCardCnt = tradeInfo2.nGiveCardCnt = 0;

            tradeStatusList[nPlayerID - 1] = TradeStatus.Ready;
            tradeStatusList[nPlayerID + 1] = TradeStatus.Ready;
        }

        private void UpdateTradeButton()
        {
            for (int i = 1; i < playerList.Count; i++)
            {
                if (CanTrade(i))
                {
                    ((MyButton)buttonList[i - 1]).Release_Texture = texture_trade;
                    tradeStatusList[i - 1] = TradeStatus.WaitForConfirm;
                }
                else
                {
                    ((MyButton)buttonList[i - 1]).Release_Texture = texture_match;
                    tradeStatusList[i - 1] = TradeStatus.Ready;
                }
            }
        }

        private void SendTradeInfo(int nType)
        {
            // Layout: byte 0 is 3, bytes 1 to 4 hold the type as a BitConverter int, then come the
            // local offer's bytes. The whole 1024-byte buffer is sent, and RecvTradeInfo reads the
            // same layout.
            byte[] bufSend = new byte[1024];
            int nIdx = 0;
            bufSend[0] = 3;
            nIdx++;

            byte[] temp = System.BitConverter.GetBytes(nType);
            System.Array.Copy(temp, 0, bufSend, nIdx, temp.Length);
            nIdx += temp.Length;

            temp = ((TradeInfo)tradeInfoList[0]).GetBytes();
            System.Array.Copy(temp, 0, bufSend, nIdx, temp.Length);
            nIdx += temp.Length;

            GlobalInfo.client.SendMessge(bufSend);
        }

        /// <summary>
        /// 接受交易信息,nType > 0 接受交易成功信息 nType &lt;0 为nType对应的玩家的交易信息
        /// </summary>
        /// <returns>将张信息的原始type</returns>
        private int RecvTradeInfo()
        {
            byte[] bufRecv = GlobalInfo.client.ReceiveMessge();
            // Returns 0 for no message, a short one, one without the leading 3, or one too short
            // for a TradeInfo.
            if (bufRecv == null || bufRecv.Length < 5)
                return 0;

            int nIdx = 0;
            if (bufRecv[0] != 3)
                return 0;
            nIdx++;

            int nType = System.BitConverter.ToInt32(bufRecv, nIdx);
            nIdx += 4;

            if (bufRecv.Length < nIdx + new TradeInfo().GetBytes().Length)
                return 0;

            if (nType < 0)//接受的交易信息
            {
                for (int i = 1; i < 3; i++)
                {
                    TradeInfo tradeInfo2 = (TradeInfo)tradeInfoList[i];
                    if (tradeInfo2.nID == -nType)
                    {
                        // A new offer from this opponent withdraws their earlier confirmation.
                        tradeStatusList[i + 1] = TradeStatus.Ready;
                        tradeInfo2.SetBytes(bufRecv, nIdx);
                        // Invalid or one-sided offers are cleared, so DrawTradeCard and CanMatch
                        // only see complete offers within the four-card limits.
                        if (!IsValidTradeInfo(tradeInfo2) || tradeInfo2.nGiveCardCnt == 0 || tradeInfo2.nWantCardCnt == 0)
                        {
                            for (int j = 0; j < tradeInfo2.nCard.Length; j++)
                                tradeInfo2.nCard[j] = 0;
                            tradeInfo2.nGiveCardCnt = tradeInfo2.nWantCardCnt = 0;
                        }
                        break;
                    }
                }
            }
            else if(nType > 0)
            {
                // Confirmations addressed to another player are ignored. The payload is the
                // sender's own offer and is used only for its id.
                if (nType == ((TradeInfo)tradeInfoList[0]).nID)
                {
                    TradeInfo tradeInfo = new TradeInfo();
                    tradeInfo.SetBytes(bufRecv, nIdx);

                    for (int i = 1; i < 3; i++)
                    {
                        if (((TradeInfo)tradeInfoList[i]).nID == tradeInfo.nID)
                        {
                            // If we already confirmed, both sides are done and the trade runs.
                            // Otherwise the opponent's confirmation waits for our click.
                            if ((TradeStatus)tradeStatusList[i-1] == TradeStatus.WaitForTrade)
                            {
                                Trade(i);
                                UpdateTradeButton();
                            }
                            else
                            {
                                tradeStatusList[i + 1] = TradeStatus.WaitForTrade;
                            }
                        }
                    }
                }
                
            }

            return nType;
        }

        private void UpdateTradeInfo()
        {
            RecvTradeInfo();
        }

        /// <summary>
        /// Needs 18 entries, each from 0 to 4, and at most four cards per half, with each half's
        /// sum equal to its count. Give entries summing to 3 with nGiveCardCnt 2 are rejected.
        /// </summary>
        private static bool IsValidTradeInfo(TradeInfo info)
        {
            if (info.nCard == null || info.nCard.Length < 18)
                return false;

            int nGive = 0;
            int nWant = 0;
            for (int i = 0; i < 18; i++)
            {
                if (info.nCard[i] < 0 || info.nCard[i] > 4)
                    return false;
                if (i < nCardType)
                    nGive += info.nCard[i];
                else
                    nWant += info.nCard[i];
            }

            return nGive <= 4 && nWant <= 4 && nGive == info.nGiveCardCnt && nWant == info.nWantCardCnt;
        }
    }
}
