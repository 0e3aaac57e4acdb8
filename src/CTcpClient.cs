using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameDemo
{
    /// <summary>
    /// This player's connection to the TcpServer. Every message is a 4-byte length, then the
    /// payload; the messages after the start message wait in order for ReceiveMessge.
    /// </summary>
    public class CTcpClient
    {
        private static CTcpClient instance = null;
        public static CTcpClient getInstance()
        {
            if (instance == null)
            {
                instance = new CTcpClient();
            }
            return instance;
        }

        private Socket socket;
        private Queue messages = Queue.Synchronized(new Queue());

        /// <summary>
        /// Waits a few seconds for a server's announcement on UDP port 1234; returns the sender's
        /// address, or null when none comes.
        /// </summary>
        public static string GetIP()
        {
            UdpClient udp = new UdpClient();
            try
            {
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, 1234));
                udp.Client.ReceiveTimeout = 3000;
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                udp.Receive(ref sender);
                return sender.Address.ToString();
            }
            catch (SocketException)
            {
                return null;
            }
            finally
            {
                udp.Close();
            }
        }

        /// <summary>
        /// Joins the server at ip: sends the player's name, takes the id it answers and starts
        /// reading. False when there is no server there.
        /// </summary>
        public bool ConnectToServer(string ip)
        {
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(IPAddress.Parse(ip), 12345);
                SendMessge(Encoding.UTF8.GetBytes(GlobalInfo.player.name));
                GlobalInfo.player.id = Utility.ByteUtil.bytesToint32(ReadMessage());

                Thread thd = new Thread(ReceiveThread);
                thd.IsBackground = true;
                thd.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SendMessge(byte[] buffer)
        {
            return TcpServer.SendMessge(buffer, socket);
        }

        /// <summary>
        /// The oldest payload not read yet, or null.
        /// </summary>
        public byte[] ReceiveMessge()
        {
            return messages.Count > 0 ? (byte[])messages.Dequeue() : null;
        }

        private void ReceiveThread()
        {
            try
            {
                StartGame(ReadMessage());
                byte[] message;
                while ((message = ReadMessage()) != null)
                {
                    messages.Enqueue(message);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The start message: [1], then for each player its id (4 bytes), its 9 card counts as
        /// Int16 and its starting land (4 bytes); then the three names in id order, separated by
        /// newlines. This player stays playerList[0], the other two follow in id order.
        /// </summary>
        private void StartGame(byte[] message)
        {
            int nOther = 1;
            string[] names = Encoding.UTF8.GetString(message, 79, message.Length - 79).Split('\n');
            for (int i = 0; i < 3; i++)
            {
                int nIdx = 1 + i * 26;
                int id = BitConverter.ToInt32(message, nIdx);
                Player player = GlobalInfo.player;
                if (id != player.id)
                {
                    player = (Player)GlobalInfo.playerList[nOther++];
                    player.id = id;
                }
                player.name = names[i];
                for (int j = 0; j < 9; j++)
                {
                    player.CardNum[j] = BitConverter.ToInt16(message, nIdx + 4 + 2 * j);
                }
                GlobalInfo.districts[BitConverter.ToInt32(message, nIdx + 22)].ownerID = id;
            }
            Game1.isLogined = true;
        }

        private byte[] ReadMessage()
        {
            byte[] head = ReadBytes(4);
            return head == null ? null : ReadBytes(Utility.ByteUtil.bytesToint32(head));
        }

        private byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            int nRead = 0;
            while (nRead < count)
            {
                int n = socket.Receive(buffer, nRead, count - nRead, SocketFlags.None);
                if (n <= 0)
                    return null;
                nRead += n;
            }
            return buffer;
        }
    }
}
