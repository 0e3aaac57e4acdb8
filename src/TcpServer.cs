/*
 * Hosts a game for three clients: run starts the listener, an accept thread and a UDP broadcast
 * thread. The accept thread stores each client's socket and a Player under the next ID in
 * clientlist and playerlist, and sets created at three clients, which stops both it and the
 * broadcast loop. It then sends every client one setup message and starts a relay thread per
 * socket that forwards each length-prefixed message to all the other clients. thdlock guards
 * created, clientlock guards registration, sendlock lets only one thread send at a time, and
 * bclose stops the loops.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.IO;

namespace GameDemo
{
   public class TcpServer
    {
        private int serverNumber = 0;
        public int ServerNunber
        {
            get { return serverNumber; }
            set { serverNumber = value; }
        }
        private Thread listenThd = null;
        public static TcpServer instance = null;
        /// <summary>
        /// Lazily creates one server on all local addresses, port 12345; later calls return the
        /// same object.
        /// </summary>
        public static TcpServer getInstance()
        {
            if (instance == null)
            {
                instance = new TcpServer("0.0.0.0", 12345);
            }
            return instance;
        }

        /// <summary>
        /// 保存用户编号和Socket连接对象
        /// </summary>
        public Hashtable clientlist;
        /// <summary>
        /// Player records keyed by the same ID as the socket in clientlist.
        /// </summary>
        public Hashtable playerlist;
        public TcpListener listener;
        /// <summary>
        /// 判断是否绑定到本机IP地址
        /// </summary>
        private bool bindAddress = false;      

        //服务器端是否正处于监听状态
        private bool isListening = true;
        private bool created;
        private object thdlock;
        public object clientlock;
        private object sendlock;
        private bool bclose;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TcpServer() { }

        /// <summary>
        /// The locks and tables are created before the address is parsed, so they exist even if
        /// parsing throws; the catch then leaves listener unset.
        /// </summary>
        public TcpServer(string address, int port)
            : this()
        {
            try
            {
                created = false;
                thdlock = new object();
                clientlock = new object();
                sendlock = new object();
                clientlist = new Hashtable();
                playerlist = new Hashtable();
                bclose = false;
                IPAddress ip = IPAddress.Parse(address);
                listener = new TcpListener(ip, port);              
            
            }
            catch (Exception)
            {
                bindAddress = false;
            }
        }

       /// <summary>
       /// 创建和配置TcpListener，并开始监听
       /// </summary>
        public void run()
        {
            // The listener must be started here, before the accept thread polls Pending.
            listener.Start();

            Thread thd = new Thread(listenThread);
            if (thd != null)
            {
                thd.Start();
            }

            Thread udpThd = new Thread(udplisten);
            udpThd.Start();           
        }

        public void udplisten()
        {
            IPEndPoint ip = new IPEndPoint(IPAddress.Parse((string)AppContext.GetData("GameDemo.BroadcastAddress")), 1234);
            UdpClient udp = new UdpClient();
            udp.EnableBroadcast = true;
            
            // The same 4-byte buffer is broadcast about every 100 ms until created or bclose is
            // set; the sleep happens inside thdlock, so the accept thread's check of created can
            // wait for it.
            byte[] buf = Utility.ByteUtil.int32Tobytes(1234);
            while (bclose == false)
            {
                lock (thdlock)
                {
                    if (created == false)
                    {
                        udp.Send(buf, 4, ip);
                        Thread.Sleep(100);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 关闭服务器端监听器
        /// </summary>
        public void CloseServer()
        {
            try
            {
                // Flags are set before Stop so the loops see them on their next check; sockets are
                // closed only once created is set, and any exception is swallowed.
                if (listener != null)
                {
                    isListening = false;
                    bclose = true;
                    listener.Stop();

                    if (created == true)
                    {
                        Hashtable table = Hashtable.Synchronized(clientlist);
                        IDictionaryEnumerator enumerator = table.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            Socket socket = (Socket)enumerator.Value;
                            socket.Close();
                        }
                        table.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
        }


       /// <summary>
       /// 监听连接服务器端的客户端连接线程
       /// </summary>
        private void listenThread()
        {
            // Polls Pending every 100 ms instead of blocking in Accept, so the loop can notice
            // created and the close flags.
            while (isListening && bclose == false)
            {
                lock (thdlock)
                {
                    if (created == true)
                    {
                        break;
                    }
                }

                try
                {
                    //检查是否有未决的连接请求
                    if (listener.Pending())
                    {
                        try
                        {
                            //Accept方法新建一个套接字来连接客户端
                            Socket newSocket = listener.AcceptSocket();

                            byte[] recvBuf = new byte[100];
                            // The client's first message is read with a single Receive of up to
                            // 100 bytes, and its text from offset 4 becomes the player name.
                            int bytes = newSocket.Receive(recvBuf);
                            string userID = Utility.ByteUtil.bytes2string(recvBuf, 4, bytes);

                            // Reply: int 4 then the new ID, the same layout SendMessge gives a
                            // 4-byte payload; the first client gets ID 1, since the count is then
                            // 0.
                            byte[] sendBuf = new byte[8];
                            Array.Copy(Utility.ByteUtil.int32Tobytes(4), 0, sendBuf, 0, 4);
                            Array.Copy(Utility.ByteUtil.int32Tobytes(clientlist.Count + 1), 0, sendBuf, 4, 4);
                            newSocket.Send(sendBuf);

                            //Lock住clientlist，将Socket对象缓存在哈希表里
                            lock (clientlock)
                            {
                                Player tempPlayer = new Player();
                                // The ID is recomputed from the count under clientlock; with a
                                // single accept thread it equals the ID just sent. The third
                                // registration sets created.
                                tempPlayer.id = clientlist.Count + 1;
                                tempPlayer.name = userID;
                                playerlist.Add(tempPlayer.id, tempPlayer);

                                clientlist.Add(tempPlayer.id, newSocket);

                                lock (thdlock)
                                {
                                    if (clientlist.Count >= 3)
                                        created = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                Thread.Sleep(100);
            }


            // After a one-second pause the setup message goes out and relaying starts; this also
            // runs when the loop ends through CloseServer.
            Thread.Sleep(1000);

            SendPlayerMessage();

            DataDispatcher();
        }

        /// <summary>
        /// Sends a bare int 1 to each client without a length prefix; a failed send to one socket
        /// does not stop the others.
        /// </summary>
        private void SendReadyMessage()
        {
            Hashtable table = Hashtable.Synchronized(clientlist);
            IDictionaryEnumerator enumerator = table.GetEnumerator();

            while (enumerator.MoveNext())
            {
                Socket socket = (Socket)enumerator.Value;
                try
                {
                    byte[] buffer = Utility.ByteUtil.int32Tobytes(1);                   
                    socket.Send(buffer);
                }
                catch (Exception e)
                {
                }
            }                     
        }

        private void SendPlayerMessage()
        {
            // Names of players 1 to 3 joined by newlines; an ID with no entry contributes an empty
            // name through the null-conditional access.
            byte[] names = System.Text.Encoding.UTF8.GetBytes(((Player)playerlist[1])?.name + "\n" + ((Player)playerlist[2])?.name + "\n" + ((Player)playerlist[3])?.name);
            // Layout: byte 0 is 1, then one 26-byte block per player from offset 1 (int player
            // number, 18 card bytes, int district), so names start at 1 + 3 * 26 = 79. Player 2's
            // block spans 27 to 52: number at 27, cards at 31, district at 49.
            byte[] cardBuffer = new byte[79 + names.Length];
            cardBuffer[0] = 1;
            Array.Copy(names, 0, cardBuffer, 79, names.Length);
            for (int i = 1; i < 4; ++i)
            {
                byte[] cardSet = InitGameData.GetCard(i);
                Array.Copy(Utility.ByteUtil.int32Tobytes(i), 0, cardBuffer, (i - 1) * 26 + 1, 4);
                Array.Copy(cardSet, 0, cardBuffer, (i - 1) * 26 + 1 + 4, 18);
                Array.Copy(Utility.ByteUtil.int32Tobytes(InitGameData.GetDistrict(i)), 0, cardBuffer, (i - 1) * 26 + 1 + 4 + 18, 4);
            }
            lock (sendlock)
            {
                Hashtable table = Hashtable.Synchronized(clientlist);
                IDictionaryEnumerator enumerator = table.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    Socket socket = (Socket)enumerator.Value;
                    try
                    {
                        SendMessge(cardBuffer, socket);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }            
        }

        /// <summary>
        /// Prefixes the payload with its 4-byte length in one buffer and one Send; a setup message
        /// of 79 + N bytes goes out as 83 + N bytes. Failures return false instead of throwing.
        /// </summary>
        public static bool SendMessge(byte[] buffer, Socket socket)
        {
            try
            {
                int length = buffer.Length;
                byte[] bufferLen = new byte[4 + length];
                Array.Copy(Utility.ByteUtil.int32Tobytes(length), 0, bufferLen, 0, 4);
                Array.Copy(buffer, 0, bufferLen, 4, length);
                socket.Send(bufferLen);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// One relay thread per registered socket, each running TransferData.
        /// </summary>
        private void DataDispatcher()
        {
            Hashtable table = Hashtable.Synchronized(clientlist);
            IDictionaryEnumerator enumerator = table.GetEnumerator();

            while (enumerator.MoveNext())
            {
                Socket othersoc = (Socket)enumerator.Value;
                Thread othersocScanthread = new Thread(new ParameterizedThreadStart(TransferData));
                othersocScanthread.Start(othersoc);
            }
        }

        /// <summary>
        /// Reads exactly len bytes in chunks of at most 4096, so 10000 bytes arrive as reads of up
        /// to 4096, 4096 and 1808; a Receive of 0, when the peer has closed, returns null. A len of
        /// 0 returns an empty array without reading.
        /// </summary>
        private static byte[] ReceivePayload(Socket socket, int len)
        {
            MemoryStream payload = new MemoryStream();
            byte[] chunk = new byte[Math.Min(len, 4096)];
            while (payload.Length < len)
            {
                int toRead = (int)Math.Min(chunk.Length, len - payload.Length);
                int read = socket.Receive(chunk, 0, toRead, SocketFlags.None);
                if (read <= 0)
                {
                    return null;
                }
                payload.Write(chunk, 0, read);
            }
            return payload.ToArray();
        }

        private void TransferData(object obj)
        {
            Socket sec = (Socket)obj;
            while (bclose == false)
            {
                try
                {
                    byte[] head = ReceivePayload(sec, 4);
                    // A missing header means the connection closed, which ends this relay thread.
                    if (head == null)
                    {
                        break;
                    }
                    int len = Utility.ByteUtil.bytesToint32(head);
                    // A negative length skips to the next header read.
                    if (len < 0)
                    {
                        continue;
                    }
                   
                    byte[] buff = ReceivePayload(sec, len);
                    if (buff == null)
                    {
                        continue;
                    }

                    // The header is re-attached so receivers get the same length-prefixed frame
                    // the sender wrote.
                    byte[] bufferLen = new byte[4 + len];
                    Array.Copy(head, 0, bufferLen, 0, 4);
                    Array.Copy(buff, 0, bufferLen, 4, len);

                 
                    lock (sendlock)
                    {
                        Hashtable table = Hashtable.Synchronized(clientlist);
                        IDictionaryEnumerator enumerator = table.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            Socket socket = (Socket)enumerator.Value;
                            try
                            {
                                // The sender is skipped, and a failed send to one client does not
                                // stop delivery to the rest.
                                if (socket != sec)
                                {
                                    socket.Send(bufferLen);
                                }

                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any other exception, such as one from Receive, ends this relay thread.
                    break;
                }
            }
        }
    }
}
