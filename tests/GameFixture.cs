using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameDemo.Tests
{
    /// <summary>
    /// One Game1 with its window and graphics device, driven on a thread of its own as the game
    /// loop drives it.
    /// </summary>
    public class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> actions = new BlockingCollection<Action>();
        private readonly Thread thread;
        internal Game1 game;

        public GameFixture()
        {
            thread = new Thread(() => { foreach (Action action in actions.GetConsumingEnumerable()) action(); });
            thread.Start();
            Run(() => { game = new Game1(); game.RunOneFrame(); });
        }

        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using ManualResetEventSlim done = new ManualResetEventSlim();
            actions.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done.Set();
            });
            done.Wait();
            error?.Throw();
        }

        /// <summary>
        /// Starts the shared state afresh, as Game1.LoadContent does.
        /// </summary>
        public void Init()
        {
            Run(() => GlobalInfo.init(game.Services));
            GlobalInfo.isActive = true;
            Game1.isLogined = false;
        }

        /// <summary>
        /// A left click as two frames of MyMouse, followed by update.
        /// </summary>
        public void Click(float x, float y, Action update)
        {
            GlobalInfo.mouse.Position = new Vector2(x, y);
            GlobalInfo.mouse.preLeftState = MyMouseState.LeftButtonReleased;
            GlobalInfo.mouse.curLeftState = MyMouseState.LeftButtonPressed;
            update();
            GlobalInfo.mouse.preLeftState = MyMouseState.LeftButtonPressed;
            GlobalInfo.mouse.curLeftState = MyMouseState.LeftButtonReleased;
            update();
        }

        public void Dispose()
        {
            Run(() => game.Dispose());
            actions.CompleteAdding();
            thread.Join();
        }

        internal static T Field<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// A player at a raw socket that speaks the game's protocol: a 4-byte length, then the payload.
    /// </summary>
    class RawPlayer : IDisposable
    {
        private readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        public readonly int id;

        public RawPlayer(string name)
        {
            socket.ReceiveTimeout = 5000;
            socket.Connect("127.0.0.1", 12345);
            Send(Encoding.UTF8.GetBytes(name));
            id = BitConverter.ToInt32(Receive(), 0);
        }

        public void Send(byte[] payload)
        {
            socket.Send(BitConverter.GetBytes(payload.Length).Concat(payload).ToArray());
        }

        public byte[] Receive(int timeout = 5000)
        {
            socket.ReceiveTimeout = timeout;
            return Read(BitConverter.ToInt32(Read(4), 0));
        }

        /// <summary>
        /// The next message that wanted takes, passing over the others.
        /// </summary>
        public byte[] Receive(Func<byte[], bool> wanted)
        {
            byte[] message;
            while (!wanted(message = Receive()))
            {
            }
            return message;
        }

        /// <summary>
        /// The next reveal round message of player id.
        /// </summary>
        public byte[] ReceiveMarks(int id)
        {
            return Receive(message => message[0] == 4 && BitConverter.ToInt32(message, 1) == id);
        }

        private byte[] Read(int count)
        {
            byte[] buffer = new byte[count];
            for (int n = 0; n < count; )
                n += socket.Receive(buffer, n, count - n, SocketFlags.None);
            return buffer;
        }

        /// <summary>
        /// The reveal round's message with no cards placed.
        /// </summary>
        public void SendNoMarks()
        {
            Send(new byte[] { 4 }.Concat(BitConverter.GetBytes(id)).Concat(new byte[8]).ToArray());
        }

        public void Dispose()
        {
            socket.Close();
        }
    }

    /// <summary>
    /// A game of three on loopback: the game's TcpServer, this window's CTcpClient as player 1,
    /// and players 2 and 3 at raw sockets; the window shows MainGame.
    /// </summary>
    class Table : IDisposable
    {
        private readonly GameFixture fixture;
        public readonly TcpServer server = new TcpServer("0.0.0.0", 12345);
        public readonly RawPlayer player2, player3;
        public readonly byte[] start2, start3;
        public readonly bool bJoined;
        public MainGame mainGame;

        public Table(GameFixture fixture)
        {
            this.fixture = fixture;
            fixture.Init();
            GlobalInfo.player.name = "Alice";
            server.run();
            GlobalInfo.client = new CTcpClient();
            bJoined = GlobalInfo.client.ConnectToServer(CTcpClient.GetIP());
            player2 = new RawPlayer("Bob");
            player3 = new RawPlayer("Carol");
            start2 = player2.Receive();
            start3 = player3.Receive();
            Until(() => Game1.isLogined);
            fixture.Run(() => mainGame = new MainGame(fixture.game));
            Update(1.0 / 60);
        }

        public GameFlow.GameFlowState State
        {
            get { return mainGame.gameFlow.nStatus; }
        }

        public void Update(double seconds)
        {
            fixture.Run(() => mainGame.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds))));
        }

        public void Click(float x, float y)
        {
            fixture.Click(x, y, () => Update(1.0 / 60));
        }

        /// <summary>
        /// Plays frames (or only waits) until condition holds, five seconds at most.
        /// </summary>
        public void Until(Func<bool> condition, bool play = true)
        {
            Wait(condition, () => { if (play && mainGame != null) Update(1.0 / 60); });
        }

        /// <summary>
        /// Calls step, if any, until condition holds, five seconds at most.
        /// </summary>
        public static void Wait(Func<bool> condition, Action step = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                step?.Invoke();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Waits for the next message to reach this player's CTcpClient, then plays the frame that
        /// reads it.
        /// </summary>
        public void Deliver()
        {
            Until(() => GameFixture.Field<System.Collections.Queue>(GlobalInfo.client, "messages").Count > 0, false);
            Update(1.0 / 60);
        }

        /// <summary>
        /// Ends the trade and placement rounds and runs the reveal until the distribution round.
        /// </summary>
        public void PlayToStep4()
        {
            Update(301);
            Update(1.0 / 60);
            Update(21);
            Update(1.0 / 60);
            player2.SendNoMarks();
            player3.SendNoMarks();
            RunReveal();
        }

        /// <summary>
        /// Once players 2 and 3 have sent their marks: the frames that read them, the cards on
        /// screen for 3 seconds, then the distribution round.
        /// </summary>
        public void RunReveal()
        {
            Until(() => GameFixture.Field<bool[]>(Step("step3"), "bRecvCardMark").All(bRecv => bRecv));
            Update(1.0 / 60);
            Update(2.9);
            Assert.Equal(GameFlow.GameFlowState.State_Step3, State);
            Update(0.2);
            Until(() => State == GameFlow.GameFlowState.State_Step4);
        }

        public object Step(string name)
        {
            return GameFixture.Field<object>(mainGame.gameFlow, name);
        }

        public void Dispose()
        {
            GlobalInfo.server = null;
            server.CloseServer();
            player2.Dispose();
            player3.Dispose();
        }
    }
}
