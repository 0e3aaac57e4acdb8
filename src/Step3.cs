/*
 * Runs the reveal-and-resolve phase of a round. When armed, it sends the local player's card marks
 * to the server, then waits for the marks of the two other players. Each Update polls for one
 * incoming message. Once all three slots in bRecvCardMark are set, the build marks and then the
 * action marks are applied to GlobalInfo.districts. The result stays on screen for three seconds
 * before the phase ends and the remote flags are cleared for the next round.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameDemo;

namespace GameDemo
{
    class Step3
    {
        private GameFlow gameFlow;
        private bool bEnd = true;
        public bool IsEnd
        {
            get { return bEnd; }
            // Clearing IsEnd sends this player's marks once. Update later sets bEnd directly, so
            // ending the phase does not resend.
            set { bEnd = value;
            if (!bEnd)
                SendCardMark();
            }
        }
        readonly ArrayList playerList = GlobalInfo.playerList;
        readonly Player myself = GlobalInfo.player;
        /// <summary>
        /// Slot 0 is preset true and never changed. Slots 1 and 2 are set when messages from
        /// playerList[1] and playerList[2] arrive, and are reset each round.
        /// </summary>
        private bool[] bRecvCardMark;
        private double time = 0;
        public Step3(GameFlow gameFlow)
        {
            this.gameFlow = gameFlow;
            bEnd = true;
            bRecvCardMark = new bool[3];
            bRecvCardMark[0] = true;
        }
        public void Update(GameTime gameTime)
        {
            // ExecuteAllCards runs only on the frame the last mark arrives, because later frames
            // take the else branch.
            if (!IsRecvAllMark())
            {
                RecvCardMark();
                // All marks are in: execute them once.
                if (IsRecvAllMark())
                    ExecuteAllCards();
            }
            else
            {
                // After 3 seconds of showing them, wait for next round's marks.
                time += gameTime.ElapsedGameTime.TotalSeconds;
                // Time accumulates only after resolution, so the three seconds count from the
                // frame the cards were executed.
                if (time > 3)
                {
                    time = 0;
                    bRecvCardMark[1] = bRecvCardMark[2] = false;
                    bEnd = true;
                }
            }
        }
        /// <summary>
        /// Draws every player's marks, including those just received.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (Player ply in playerList)
            { 
                foreach(ActionCardMark action in ply.actionCardList)
                {
                    action.actionCardChoosen.Draw(gameTime, spriteBatch);
                }
                foreach(BuildCardMark build in ply.buildCardList)
                {
                    build.buildCardChoosen.Draw(gameTime, spriteBatch);
                }
            }
        }
        /// <summary>
        /// Every player's build marks are applied first, then the action marks decide land
        /// purchases.
        /// </summary>
        public void ExecuteAllCards()
        {
            ExecuteBuildCard();
            ExecuteActionCard();
        }
        private void ExecuteBuildCard()
        {
            foreach (Player ply in playerList)
            {
                foreach (BuildCardMark builcardmark in ply.buildCardList)
                {
                    ModifyDistrictData(builcardmark.LandID, builcardmark.buildCardChoosen);
                }
            }
        }
        /// <summary>
        /// Adds the card's Ecology, Economy and Energy values to the district's attributes, using
        /// the mark's LandID directly as an array index.
        /// </summary>
        private void ModifyDistrictData(int districtID,Card buildCard)
        {
            GlobalInfo.districts[districtID].attribute.Ecology += buildCard.BuildCardAttribute.Ecology;
            GlobalInfo.districts[districtID].attribute.Economy += buildCard.BuildCardAttribute.Economy;
            GlobalInfo.districts[districtID].attribute.Energy += buildCard.BuildCardAttribute.Energy;
        }
        private void ExecuteActionCard()
        {
            int nPlayerCnt = 3;
            CompeteInformation competeInfo = new CompeteInformation(nPlayerCnt);
            int i = 0;
            //count supportMoney and best player
            for (; i < GlobalInfo.playerList.Count; i++)
            {
                Player ply = (Player)GlobalInfo.playerList[i];
                foreach (ActionCardMark actioncardmark in ply.actionCardList)
                {
                    // The highest buy bid is kept for each land. A bid must be strictly larger to
                    // replace it, so among equal bids the player earlier in playerList keeps it.
                    if (actioncardmark.actionCardChoosen.cardType == CardType.BuyLandCard)
                    {
                        if (actioncardmark.moneycardNum > competeInfo.bestBuyers[actioncardmark.LandID].moneyCardNum)
                        {
                            competeInfo.bestBuyers[actioncardmark.LandID].moneyCardNum = actioncardmark.moneycardNum;
                            competeInfo.bestBuyers[actioncardmark.LandID].BuyerID = ply.id;
                        }
                    }
                    else if (actioncardmark.actionCardChoosen.cardType == CardType.SupportCard)
                    {
                        competeInfo.supportMoneyCards[actioncardmark.LandID] += actioncardmark.moneycardNum;
                    }
                    else if (actioncardmark.actionCardChoosen.cardType == CardType.ResourceTransferCard)
                    { 
                        ;
                    }
                }
            }
            //count free and support money to judge the final purchase
            for (i = 0; i < GlobalInfo.districts.Length; i++)
            {
                // A purchase succeeds only if the best bid exceeds the land's moneyValue plus the
                // support money placed on it: a bid of 5 against a value of 2 and support of 2
                // wins, since 5 > 4, while a bid of 4 does not.
                if (competeInfo.bestBuyers[i].moneyCardNum > GlobalInfo.districts[i].moneyValue + competeInfo.supportMoneyCards[i])
                {
                    GlobalInfo.districts[i].ownerID = competeInfo.bestBuyers[i].BuyerID;
                }
            }
        }        
        /// <summary>
        /// The message layout is tag byte 4, player id, action mark count, each action mark's
        /// bytes, build mark count, then each build mark's bytes. All of it is packed in order into
        /// a 1024-byte buffer that is sent whole.
        /// </summary>
        private void SendCardMark()
        {
            byte[] message = new byte[1024];
            int nIter = 0;
            byte[] tmpByte;
            message[0] = 4;
            ++nIter;
            //player id
            tmpByte = BitConverter.GetBytes(myself.id);
            for (int i = 0; i < tmpByte.Length; i++, nIter++)
            {
                message[nIter] = tmpByte[i];
            }
            //action card 's num
            tmpByte = BitConverter.GetBytes(myself.actionCardList.Count);
            for (int i = 0; i < tmpByte.Length; i++, nIter++)
            {
                message[nIter] = tmpByte[i];
            }
            //action card 's data
            foreach (ActionCardMark actionCardMark in myself.actionCardList)
            {
                tmpByte = actionCardMark.GetBytes();
                for (int i = 0; i < tmpByte.Length; i++, nIter++)
                {
                    message[nIter] = tmpByte[i];
                }
            }
            //build card 's num
            tmpByte = BitConverter.GetBytes(myself.buildCardList.Count);
            for (int i = 0; i < tmpByte.Length; i++, nIter++)
            {
                message[nIter] = tmpByte[i];
            }
            //build card 's data
            foreach (BuildCardMark buildcardmark in myself.buildCardList)
            {
                tmpByte = buildcardmark.GetBytes();
                for (int i = 0; i < tmpByte.Length; i++, nIter++)
                {
                    message[nIter] = tmpByte[i];
                }
            }

            GlobalInfo.client.SendMessge(message);
        }
        private void RecvCardMark()
        {
            // Only one message is read per call, and anything not starting with tag 4 is dropped.
            byte[] recvBuffer = GlobalInfo.client.ReceiveMessge();
            if (null == recvBuffer)
                return;
            int nIter = 0;
            if (recvBuffer.Length < 1 || recvBuffer[nIter] != 4)
                return;
            ++nIter;

            if (recvBuffer.Length - nIter < 4)
                return;
            int id = BitConverter.ToInt32(recvBuffer, nIter);
            nIter += 4;
            // The sender id is matched against playerList[1] and playerList[2] only; index 0 is
            // never matched.
            for (int j = 1; j < 3; j++)
            {                
                Player ply = (Player)playerList[j];
                if (id == ply.id)
                {
                    //action card record
                    if (recvBuffer.Length - nIter < 4)
                        return;
                    int nActionNum = BitConverter.ToInt32(recvBuffer, nIter);
                    nIter += 4;
                    // Each count is checked against the bytes left before parsing, so a short or
                    // negative count ends the read without touching the player's lists.
                    if (!FitsInBuffer(recvBuffer, nIter, nActionNum, ActionCardMark.Length()))
                        return;
                    ArrayList actionMarks = new ArrayList();
                    {
                        ActionCardMark actionMark;
                        for (int i = 0; i < nActionNum; i++)
                        {
                            actionMark = new ActionCardMark();
                            actionMark.SetBytes(recvBuffer, nIter);
                            nIter += ActionCardMark.Length();
                            actionMarks.Add(actionMark);
                        }
                    }

                    //build card record
                    if (recvBuffer.Length - nIter < 4)
                        return;
                    int nBuildNum = BitConverter.ToInt32(recvBuffer, nIter);
                    nIter += 4;
                    if (!FitsInBuffer(recvBuffer, nIter, nBuildNum, BuildCardMark.Length()))
                        return;
                    ArrayList buildMarks = new ArrayList();
                    {
                        for (int i = 0; i < nBuildNum; i++)
                        {
                            BuildCardMark buildMark = new BuildCardMark();
                            buildMark.SetBytes(recvBuffer, nIter);
                            nIter += BuildCardMark.Length();
                            buildMarks.Add(buildMark);
                        }
                    }
                    // The old lists are replaced only after both sections parse fully, so a
                    // truncated message leaves the previous marks in place.
                    ply.actionCardList.Clear();
                    foreach (ActionCardMark actionMark in actionMarks)
                        ply.actionCardList.Add(actionMark);
                    ply.buildCardList.Clear();
                    foreach (BuildCardMark buildMark in buildMarks)
                        ply.buildCardList.Add(buildMark);
                    bRecvCardMark[j] = true;
                }
            }
        }
        /// <summary>
        /// Checks that count items of itemLength bytes fit after offset. Dividing the remaining
        /// bytes avoids multiplying count by itemLength, which could overflow: with 100 bytes,
        /// offset 9 and itemLength 12, 91 / 12 = 7 items fit.
        /// </summary>
        private static bool FitsInBuffer(byte[] buffer, int offset, int count, int itemLength)
        {
            if (count < 0 || itemLength <= 0 || offset < 0 || offset > buffer.Length)
                return false;
            return count <= (buffer.Length - offset) / itemLength;
        }
        /// <summary>
        /// True when every slot is set; with slot 0 preset, this means both remote players have
        /// sent marks this round.
        /// </summary>
        private bool IsRecvAllMark()
        {     
            foreach (bool bRecv in bRecvCardMark)
            {
                if (bRecv == false)
                    return false;
            }
            return true;
        }        
    }
}
