/*
 * Tests for a full round on a three-player Table. They cover placing cards in step 2, the reveal
 * of every player's marks, land purchases and builds, the type-5 deal that raises card counts, and
 * the end of the game once every land is owned. PlaceForestAndBuyLand drives the local player's
 * clicks. Remote players reply with messages built from marks by MarksMessage. The local player's
 * outgoing marks are read back at fixed byte offsets. Most tests continue from the starting hand,
 * which is two of each of the first six kinds and three of each of the last three.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace GameDemo.Tests
{
    [Collection("Game")]
    public class RoundTests
    {
        private readonly GameFixture fixture;

        public RoundTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The card's image and id both come from the numeric value of the card type. The fixed
        /// position lets a round trip through the bytes be checked.
        /// </summary>
        private static ActionCardMark ActionMark(CardType cardType, int landID, int moneycardNum)
        {
            ActionCardMark mark = new ActionCardMark();
            mark.actionCardChoosen = new Card(GlobalInfo.texture_card[(int)cardType], cardType, (int)cardType);
            mark.actionCardChoosen.position = new Vector2(390.5f, 330);
            mark.LandID = landID;
            mark.moneycardNum = moneycardNum;
            return mark;
        }

        /// <summary>
        /// A reveal round's message with these action cards and build cards.
        /// </summary>
        private static byte[] MarksMessage(int id, ActionCardMark[] marks, params BuildCardMark[] builds)
        {
            // Layout: kind byte 4, sender id at offset 1, action-mark count at offset 5, then each
            // action mark, then the build count and each build mark. With one action mark, that
            // mark starts at offset 9. This is why the tests read the count at 5 and call SetBytes
            // at 9.
            byte[] message = new byte[] { 4 }.Concat(BitConverter.GetBytes(id)).Concat(BitConverter.GetBytes(marks.Length)).ToArray();
            foreach (ActionCardMark mark in marks)
                message = message.Concat(mark.GetBytes()).ToArray();
            message = message.Concat(BitConverter.GetBytes(builds.Length)).ToArray();
            foreach (BuildCardMark build in builds)
                message = message.Concat(build.GetBytes()).ToArray();
            return message;
        }

        /// <summary>
        /// Player 1 places a Forest, then a BuyLand paid with two resource cards, on land 14; the
        /// placement round ends and the reveal round starts.
        /// </summary>
        private static void PlaceForestAndBuyLand(Table table)
        {
            table.Update(301);
            table.Update(1.0 / 60);
            table.Click(127, 645);
            table.Click(370, 300);
            table.Click(361, 645);
            table.Click(287, 335);
            table.Click(287, 335);
            table.Click(340, 427);
            table.Update(0.3);
            table.Click(390, 330);
            table.Update(21);
            table.Update(1.0 / 60);
        }

        private static void Reveal(Table table)
        {
            table.player2.SendNoMarks();
            table.player3.SendNoMarks();
            table.RunReveal();
        }

        [Fact]
        public void MarksSurviveTheirBytes()
        {
            fixture.Init();
            ActionCardMark copy = new ActionCardMark();
            // A leading byte is prepended so that SetBytes starts at offset 1, as it would inside
            // a message. The build mark has no prefix and is read from 0.
            copy.SetBytes(new byte[] { 4 }.Concat(ActionMark(CardType.BuyLandCard, 14, 2).GetBytes()).ToArray(), 1);
            Assert.Equal(CardType.BuyLandCard, copy.actionCardChoosen.cardType);
            Assert.Equal(new Vector2(390.5f, 330), copy.actionCardChoosen.position);
            Assert.Equal(new[] { 14, 2 }, new[] { copy.LandID, copy.moneycardNum });

            BuildCardMark build = new BuildCardMark();
            build.buildCardChoosen = new Card(GlobalInfo.texture_card[2], CardType.PowerStationCard, 2);
            build.LandID = 29;
            BuildCardMark buildCopy = new BuildCardMark();
            buildCopy.SetBytes(build.GetBytes(), 0);
            // A PowerStation build restored from its bytes carries an Energy of 1. The reveal test
            // expects that value on land 14.
            Assert.Equal(1, buildCopy.buildCardChoosen.BuildCardAttribute.Energy);
            Assert.Equal(29, buildCopy.LandID);
        }

        [Fact]
        public void PlacedCardsAreRevealedAndBuyTheLand()
        {
            using (Table table = new Table(fixture))
            {
                PlaceForestAndBuyLand(table);
                // Placement takes one card each from kinds 0, 3 and 6, so the starting counts 2, 2
                // and 3 drop to 1, 1 and 2.
                Assert.Equal(new[] { 1, 2, 2, 1, 2, 2, 1, 3, 3 }, GlobalInfo.player.CardNum);
                byte[] marks = table.player2.ReceiveMarks(1);
                Assert.Equal(1, BitConverter.ToInt32(marks, 5));
                ActionCardMark buyLand = new ActionCardMark();
                buyLand.SetBytes(marks, 9);
                Assert.Equal(new[] { 14, 2 }, new[] { buyLand.LandID, buyLand.moneycardNum });

                // Player 2 builds a PowerStation on the same land.
                BuildCardMark build = new BuildCardMark();
                build.buildCardChoosen = new Card(GlobalInfo.texture_card[2], CardType.PowerStationCard, 2);
                build.LandID = 14;
                table.player2.Send(MarksMessage(2, new ActionCardMark[0], build));
                table.player3.SendNoMarks();
                table.RunReveal();
                // Player 1 keeps land 14 because no other player bid on it. The Forest and player
                // 2's PowerStation give the land Ecology 1 and Energy 1.
                Assert.Equal(1, GlobalInfo.districts[14].ownerID);
                Assert.Equal(new[] { 1, 1 }, new[] { GlobalInfo.districts[14].attribute.Ecology, GlobalInfo.districts[14].attribute.Energy });
            }
        }

        [Fact]
        public void ASupportCardRecordsItsSourceAndDestinationLands()
        {
            using (Table table = new Table(fixture))
            {
                table.Update(301);
                table.Update(1.0 / 60);
                table.Click(439, 645);
                table.Click(75, 60);
                table.Click(225, 180);

                SupportOperatingBoard board = GameFixture.Field<SupportOperatingBoard>(table.Step("step2"), "supportOperatingBoard");
                Assert.Equal(new[] { 0, 7 }, new[] { board.SourceLandID, board.DestinationLandID });
                Assert.Equal(7, ((ActionCardMark)GlobalInfo.player.actionCardList[0]).LandID);
            }
        }

        [Fact]
        public void TheHighestBidBuysUnlessSupportMatchesIt()
        {
            using (Table table = new Table(fixture))
            {
                PlaceForestAndBuyLand(table);
                // Player 1 pays 2 for land 14, and player 2 outbids that with 3, so player 2 gets
                // land 14. On land 20, player 2 bids 4 and player 3 supports with 4. That equal
                // amount blocks the purchase, so the owner stays -1.
                table.player2.Send(MarksMessage(2, new[] { ActionMark(CardType.BuyLandCard, 14, 3), ActionMark(CardType.BuyLandCard, 20, 4) }));
                table.player3.Send(MarksMessage(3, new[] { ActionMark(CardType.SupportCard, 20, 4) }));
                table.RunReveal();
                Assert.Equal(2, GlobalInfo.districts[14].ownerID);
                Assert.Equal(-1, GlobalInfo.districts[20].ownerID);
            }
        }

        [Fact]
        public void TheNextRoundDoesNotExecuteTheseCardsAgain()
        {
            using (Table table = new Table(fixture))
            {
                PlaceForestAndBuyLand(table);
                Reveal(table);
                // A deal of 27 zero-valued ints leaves every player's counts unchanged, so the
                // next round starts from the same hands.
                table.player2.Send(new byte[] { 5 }.Concat(new byte[27 * 4]).ToArray());
                table.Deliver();
                table.Update(2.5);
                table.Until(() => table.State == GameFlow.GameFlowState.State_Step1);

                table.PlayToStep4();
                Assert.Equal(1, GlobalInfo.districts[14].attribute.Ecology);
                table.player2.ReceiveMarks(1);
                byte[] marks = table.player2.ReceiveMarks(1);
                // With no action marks, the build count follows directly at offset 9. Both counts
                // being 0 shows that the Forest and the BuyLand were not sent again.
                Assert.Equal(new[] { 0, 0 }, new[] { BitConverter.ToInt32(marks, 5), BitConverter.ToInt32(marks, 9) });
            }
        }

        [Fact]
        public void DealtCardsRaiseEachPlayersCountsByItsRow()
        {
            using (Table table = new Table(fixture))
            {
                table.PlayToStep4();
                byte[] deal = new byte[] { 5 };
                // Nine ints per player, in id order. Each int is the value, in that player's row,
                // to add to the matching card count. Here every value equals the player's id, so
                // player 1 gains 1 per kind, player 2 gains 2 and player 3 gains 3.
                for (int id = 1; id <= 3; id++)
                    for (int i = 0; i < 9; i++)
                        deal = deal.Concat(BitConverter.GetBytes(id)).ToArray();
                table.player2.Send(deal);
                table.Deliver();
                Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 4, 4, 4 }, GlobalInfo.player.CardNum);
                Assert.Equal(new[] { 4, 4, 4, 4, 4, 4, 5, 5, 5 }, ((Player)GlobalInfo.playerList[1]).CardNum);
                Assert.Equal(new[] { 5, 5, 5, 5, 5, 5, 6, 6, 6 }, ((Player)GlobalInfo.playerList[2]).CardNum);

                table.Update(2.5);
                table.Until(() => table.State == GameFlow.GameFlowState.State_Step1);
            }
        }

        [Fact]
        public void TheHostDealsItsOwnCardsAsItSendsThem()
        {
            using (Table table = new Table(fixture))
            {
                GlobalInfo.server = table.server;
                table.PlayToStep4();
                // Once the table's server is set as the host, player 1's counts rise by 2 from the
                // starting hand without any deal message arriving. Player 2 still receives a
                // type-5 message.
                Assert.Equal(new[] { 4, 4, 4, 4, 4, 4, 5, 5, 5 }, GlobalInfo.player.CardNum);
                table.player2.Receive(message => message[0] == 5);
            }
        }

        [Fact]
        public void WhenEveryLandIsOwnedTheMostLandsWinAndTheRoundsStop()
        {
            using (Table table = new Table(fixture))
            {
                // Worked example: lands 0 to 11 go to player 3 (12 lands), lands 12 to 21 go to
                // player 1 (10 lands) and lands 22 to 29 go to player 2 (8 lands). Carol, with the
                // most lands, is named the winner, and the state stays in step 4.
                for (int i = 0; i < 30; i++)
                    GlobalInfo.districts[i].ownerID = i < 12 ? 3 : (i < 22 ? 1 : 2);
                table.PlayToStep4();
                table.Update(5);
                table.Update(1.0 / 60);

                Step4 step4 = (Step4)table.Step("step4");
                Assert.True(step4.AllEnd);
                Assert.Equal("Carol win!", GameFixture.Field<string>(step4, "winStringShow"));
                Assert.Equal(GameFlow.GameFlowState.State_Step4, table.State);
            }
        }
    }
}
