using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    /// <summary>
    /// What the screens share: content, mouse, the three players, card textures, the connection,
    /// the map with its 30 lands and the board of cards.
    /// </summary>
    class GlobalInfo
    {
        public static ContentManager content;
        public static MyMouse mouse;
        public static bool isActive;
        public static bool bCreatePlayer;
        public static Player player;
        public static ArrayList playerList;

        /// <summary>
        /// Card kinds in order: build cards, action cards, resource cards.
        /// </summary>
        public static Texture2D[] texture_card;
        public static Texture2D[] texture_littlecard;
        public static int buildCardNum = 3;
        public static int actionCardNum = 3;
        public static int sourceCardNum = 3;

        public static SoundEffect buttonClickSound;
        public static TcpServer server;
        public static CTcpClient client;
        public static Map map;
        public static District[] districts;
        public static OperatingBoard operatingBoard;

        public static void init(IServiceProvider services)
        {
            content = new ContentManager(services, "Content");
            mouse = new MyMouse();
            isActive = false;
            bCreatePlayer = false;

            //player 0 is always this player
            playerList = new ArrayList();
            for (int i = 0; i < 3; i++)
            {
                playerList.Add(new Player());
            }
            player = (Player)playerList[0];

            int nCardType = buildCardNum + actionCardNum + sourceCardNum;
            texture_card = new Texture2D[nCardType];
            texture_littlecard = new Texture2D[nCardType];
            for (int i = 0; i < nCardType; i++)
            {
                texture_card[i] = content.Load<Texture2D>("card/card" + i);
                texture_littlecard[i] = content.Load<Texture2D>("little card/littlecard" + i);
            }
            buttonClickSound = SoundEffect.FromStream(TitleContainer.OpenStream(content.RootDirectory + "/click.wav"));
            server = null;
            client = null;

            map = new Map(content.Load<Texture2D>("map"), Vector2.Zero);
            Texture2D texture_land = content.Load<Texture2D>("land");
            districts = new District[30];
            for (int i = 0; i < districts.Length; i++)
            {
                // Six lands a row, each a pixel wider and higher than its step, so that every point
                // of the 900x600 map lies in one of them.
                districts[i] = new District(i, -1, texture_land, new Attribute());
                districts[i].position = new Vector2(i % 6 * 150, i / 6 * 120);
            }
            operatingBoard = new OperatingBoard();
        }
    }
}
