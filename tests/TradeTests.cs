/*
 * Tests for trading between players through type-3 messages. A remote player sends an offer. The
 * local player matches it with a click, the remote player confirms, and the local player clicks
 * again to complete the trade. Read unpacks the messages sent back, with the type at offset 1 and
 * the TradeInfo at offset 5. The tests check that the cards move only for a matched and confirmed
 * offer, and that no message or card change follows when a match was dropped or the offer is
 * invalid.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using Xunit;

namespace GameDemo.Tests
{
    [Collection("Game")]
    public class TradeTests
    {
        private readonly GameFixture fixture;

        public TradeTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A type-3 message: nType is minus the sender's id for an offer, or the id of the player
        /// whose offer the sender confirms.
        /// </summary>
        private static byte[] TradeMessage(int nType, int id, int give, int want, int nGive = 1)
        {
            TradeInfo tradeInfo = new TradeInfo();
            tradeInfo.nID = id;
            // nCard holds nine give slots followed by nine want slots. Giving kind 6 for kind 0
            // sets nCard[6] and nCard[9].
            tradeInfo.nCard[give] = 1;
            tradeInfo.nCard[9 + want] = 1;
            tradeInfo.nGiveCardCnt = nGive;
            tradeInfo.nWantCardCnt = 1;
            return new byte[] { 3 }.Concat(BitConverter.GetBytes(nType)).Concat(tradeInfo.GetBytes()).ToArray();
        }

        private static TradeInfo Read(byte[] message, out int nType)
        {
            Assert.Equal(3, message[0]);
            nType = BitConverter.ToInt32(message, 1);
            TradeInfo tradeInfo = new TradeInfo();
            tradeInfo.SetBytes(message, 5);
            return tradeInfo;
        }

        [Fact]
        public void MatchedAndConfirmedTradeMovesTheCards()
        {
            using (Table table = new Table(fixture))
            {
                // Player 2 offers a card of kind 6 for one of kind 0.
                table.player2.Send(TradeMessage(-2, 2, 6, 0));
                table.Deliver();
                table.Click(260, 330);

                int nType;
                TradeInfo matched = Read(table.player2.Receive(), out nType);
                // The local player's match is the mirror of the offer. It is sent with type -1,
                // gives kind 0 (nCard[0]) and wants kind 6 (nCard[15]).
                Assert.Equal(-1, nType);
                Assert.Equal(1, matched.nCard[0]);
                Assert.Equal(1, matched.nCard[9 + 6]);

                table.player2.Send(TradeMessage(1, 2, 6, 0));
                table.Deliver();
                table.Click(260, 330);

                // After the trade, kind 0 drops from 2 to 1 and kind 6 rises from 3 to 4. The
                // reply's type names player 2 as the player whose offer is confirmed.
                Assert.Equal(new[] { 1, 2, 2, 2, 2, 2, 4, 3, 3 }, GlobalInfo.player.CardNum);
                Read(table.player2.Receive(), out nType);
                Assert.Equal(2, nType);
            }
        }

        [Fact]
        public void MatchingAnotherOfferDropsAConfirmedMatch()
        {
            using (Table table = new Table(fixture))
            {
                // Player 3 offers a card of kind 6 for one of kind 0; player 1 matches it and
                // player 3 confirms.
                table.player3.Send(TradeMessage(-3, 3, 6, 0));
                table.Deliver();
                table.Click(650, 330);
                table.player3.Send(TradeMessage(1, 3, 6, 0));
                table.Deliver();

                // Player 1 matches player 2's other offer instead, then clicks player 3's button.
                table.player2.Send(TradeMessage(-2, 2, 7, 1));
                table.Deliver();
                table.Click(260, 330);
                table.Click(650, 330);

                // The hand ends unchanged, so the click on player 3's button did not carry out the
                // confirmed trade with player 3.
                Assert.Equal(new[] { 2, 2, 2, 2, 2, 2, 3, 3, 3 }, GlobalInfo.player.CardNum);
            }
        }

        [Fact]
        public void AnInvalidOfferIsStoredEmptyAndCannotBeMatched()
        {
            using (Table table = new Table(fixture))
            {
                table.player2.Send(TradeMessage(-2, 2, 6, 0));
                table.Deliver();
                // This offer claims to give two cards but sets only one give slot. It replaces the
                // earlier valid offer, so the click finds nothing to match, sends nothing and
                // moves no cards.
                table.player2.Send(TradeMessage(-2, 2, 6, 0, 2));
                table.Deliver();
                table.Click(260, 330);

                Assert.Throws<SocketException>(() => table.player2.Receive(300));
                Assert.Equal(new[] { 2, 2, 2, 2, 2, 2, 3, 3, 3 }, GlobalInfo.player.CardNum);
            }
        }
    }
}
