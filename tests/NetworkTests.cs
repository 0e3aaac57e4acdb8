/*
 * Tests for joining and messaging on the table. Table builds a hosted game with three players,
 * where the local player is player 1 and player2 and player3 are remote sockets. Each test checks
 * the joining order, message relay, a failed join or shutting down a server that has no other
 * players. Missing messages are detected by the SocketException thrown when a Receive with a 300
 * timeout gets nothing.
 */
using System.Net.Sockets;
using Xunit;

namespace GameDemo.Tests
{
    [Collection("Game")]
    public class NetworkTests
    {
        private readonly GameFixture fixture;

        public NetworkTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ThreePlayersJoinInOrderAndStartWithTheirHandsAndLands()
        {
            using (Table table = new Table(fixture))
            {
                Assert.True(table.bJoined);
                Assert.Equal(new[] { 1, 2, 3 }, new[] { GlobalInfo.player.id, table.player2.id, table.player3.id });
                // The start message is expected to be 79 bytes plus the three names joined by
                // newlines. Here that is 79 + 15 = 94 bytes, and its first byte is 1.
                Assert.Equal(79 + "Alice\nBob\nCarol".Length, table.start2.Length);
                Assert.Equal(1, table.start2[0]);

                Assert.Same(GlobalInfo.player, GlobalInfo.playerList[0]);
                Player player2 = (Player)GlobalInfo.playerList[1];
                Player player3 = (Player)GlobalInfo.playerList[2];
                Assert.Equal(new[] { 2, 3 }, new[] { player2.id, player3.id });
                Assert.Equal(new[] { "Alice", "Bob", "Carol" }, new[] { GlobalInfo.player.name, player2.name, player3.name });
                Assert.Equal(new[] { 2, 2, 2, 2, 2, 2, 3, 3, 3 }, player3.CardNum);
                // Three lands start with owners 1, 2 and 3, one per player. Other lands, such as
                // land 1, keep the owner -1.
                Assert.Equal(new[] { 1, 2, 3 }, new[] { GlobalInfo.districts[0].ownerID, GlobalInfo.districts[5].ownerID, GlobalInfo.districts[27].ownerID });
                Assert.Equal(-1, GlobalInfo.districts[1].ownerID);
                Assert.Equal(GameFlow.GameFlowState.State_Step1, table.State);
            }
        }

        [Fact]
        public void AMessageReachesTheOtherTwoOnly()
        {
            using (Table table = new Table(fixture))
            {
                table.player2.Send(new byte[] { 9, 8, 7 });
                Assert.Equal(new byte[] { 9, 8, 7 }, table.player3.Receive());
                byte[] message = null;
                table.Until(() => (message = GlobalInfo.client.ReceiveMessge()) != null, false);
                Assert.Equal(new byte[] { 9, 8, 7 }, message);
                // The message from player 2 reaches player 3 and the local client. The sender does
                // not get it back, so its Receive times out.
                Assert.Throws<SocketException>(() => table.player2.Receive(300));

                // A player who leaves sends the others nothing more.
                table.player3.Dispose();
                Assert.Throws<SocketException>(() => table.player2.Receive(300));
            }
        }

        [Fact]
        public void JoinWithNoGameAnnouncedFails()
        {
            fixture.Init();
            // Init sets up state without announcing a game, so connecting to this machine's own
            // address is expected to fail.
            Assert.False(new CTcpClient().ConnectToServer(CTcpClient.GetIP()));
        }

        [Fact]
        public void ExitWhileHostingAloneClosesTheServerAndStillSendsTheStartMessage()
        {
            fixture.Init();
            GlobalInfo.player.name = "Alice";
            TcpServer server = new TcpServer("0.0.0.0", 12345);
            server.run();
            GlobalInfo.client = new CTcpClient();
            Assert.True(GlobalInfo.client.ConnectToServer(CTcpClient.GetIP()));
            server.CloseServer();

            // listenThread leaves its loop, waits a second and sends the start message to the one who joined
            Table.Wait(() => Game1.isLogined);
            Assert.Equal("Alice", GlobalInfo.player.name);
        }
    }
}
