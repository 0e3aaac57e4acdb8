/*
 * Runs the start menu: it loads button textures and a font, wires seven MyButton instances to
 * click handlers, and each frame updates and draws only the buttons that the current flags allow.
 * Clicking help or settings leaves the main menu and shows a page with a single button that
 * returns to it. Create and join start networking through the TcpServer and CTcpClient singletons
 * stored in GlobalInfo. Update and Draw test the same flags, so a button that is not drawn is also
 * not clickable. The constructor's order matters, since buttons are built from textures that must
 * already be loaded.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
//using System.Windows.Forms;

namespace GameDemo
{
   public class CLogin
    {
        /// <summary>
        /// Each button has a normal texture and a P-suffixed one shown while it is pressed.
        /// </summary>
        private Texture2D newServertex, joinServertex, newServertexP, joinServertexP,
            helpTex, helpTexP, settingTex, settingTexP, exitTex, exitTexP,
            OKBtnTex, OKBtnTexP, returnBtnTex, returnBtnTexP;
        private MyButton newServerBtn, joinServerBtn,
                         helpBtn, settingBtn, exitBtn,
                         OKBtn, returnBtn;
        private Vector2 newServervec;
        private Vector2 joinServervec;
        private ContentManager content;
        private GraphicsDeviceManager graphics;
        /// <summary>
        /// Menu state shared by Update, Draw and the click handlers: isInMainManu selects which
        /// button set is live, bcreated and bjoined hide create and join, and bhelp and bsettings
        /// pick the page shown outside the main menu.
        /// </summary>
        private bool bcreated, bjoined, bsearched, bhelp, bsettings, isInMainManu;
        private string serverip;
        /// <summary>
        /// Loaded in LoadTexture and used to draw the waiting and help text.
        /// </summary>
        public SpriteFont font;
        
        public CLogin(IServiceProvider serviceProvider, GraphicsDeviceManager _graphics)
        {
            content = new ContentManager(serviceProvider, "Content");
            graphics = _graphics;
            bcreated = false;
            bjoined = false;
            bsearched = false;
            bhelp = false;
            bsettings = false;
            isInMainManu = true;
            // Textures must be loaded before InitButton runs, because each MyButton reads the
            // width and height of its release texture when it is constructed.
            LoadTexture(content);
            GetTexturePosition();
            InitButton();
        }

        //设置texture2D的位置坐标
        private void GetTexturePosition()
        {
            // Integer division on the back-buffer size: with 800 by 600 this gives X 200, create Y
            // 1200/9 = 133 and join Y 3000/9 = 333.
            newServervec.X = graphics.PreferredBackBufferWidth / 4;
            joinServervec.X = newServervec.X;

            newServervec.Y = graphics.PreferredBackBufferHeight * 2 / 9;
            joinServervec.Y = graphics.PreferredBackBufferHeight * 5 / 9;
        }

        //加载基本素材
     
        private void LoadTexture(ContentManager content)
        {
            newServertex = content.Load<Texture2D>("createButton");
            joinServertex = content.Load<Texture2D>("joinGameButton");
            newServertexP = content.Load<Texture2D>("createButtonP");
            joinServertexP = content.Load<Texture2D>("joinGameButtonP");
            helpTex = content.Load<Texture2D>("helpButton");
            helpTexP = content.Load<Texture2D>("helpButtonP");
            exitTex = content.Load<Texture2D>("exitButton");
            exitTexP = content.Load<Texture2D>("exitButtonP");
            settingTex = content.Load<Texture2D>("settingButton");
            settingTexP = content.Load<Texture2D>("settingButtonP");
            OKBtnTex = content.Load<Texture2D>("exitButton");
            OKBtnTexP = content.Load<Texture2D>("exitButtonP");
            returnBtnTex = content.Load<Texture2D>("exitButton");
            returnBtnTexP = content.Load<Texture2D>("exitButtonP");
            font = content.Load<SpriteFont>("Font");
         }
        //设置图片坐标
        private void SetTexturePos(float nX, float nY, float jX, float jY)
        {
            newServervec.X = nX;
            newServervec.Y = nY;
            joinServervec.X = jX;
            joinServervec.Y = jY;
        }
        //初始化按键事件
        private void InitButton()
        {
            newServerBtn = new MyButton(newServertex, newServertexP);
            joinServerBtn = new MyButton(joinServertex, joinServertexP);
            helpBtn = new MyButton(helpTex, helpTexP);
            settingBtn = new MyButton(settingTex, settingTexP);
            exitBtn = new MyButton(exitTex, exitTexP);
            OKBtn = new MyButton(OKBtnTex, OKBtnTexP);
            returnBtn = new MyButton(returnBtnTex, returnBtnTexP);

            // Main-menu buttons stack 70 pixels apart at X 380; OK, return and exit share the
            // bottom slot, which works because exit is only live in the main menu and OK and
            // return only outside it.
            newServerBtn.position = new Vector2(380, 300);
            joinServerBtn.position = new Vector2(380, 370);
            settingBtn.position = new Vector2(380, 440);
            helpBtn.position = new Vector2(380, 510);
            exitBtn.position = new Vector2(380, 580);
            OKBtn.position = new Vector2(380, 580);
            returnBtn.position = new Vector2(380, 580);

            // MyButton calls these when a press that began inside its bounds is released inside
            // them.
            newServerBtn.OnClick = CreateNewServer;
            joinServerBtn.OnClick = JoinServer;
            settingBtn.OnClick = settingBtnClick;
            helpBtn.OnClick = helpBtnClick;
            OKBtn.OnClick = OKButtonClick;
            returnBtn.OnClick = returnButtonClick;
            exitBtn.OnClick = exitButtonClick;
        }

        public void Update(GameTime gameTime)
        {
            if (isInMainManu)
            {
                // Create and join stop responding once either connection flag is set, which blocks
                // a second click while a connection is being made or after it succeeds.
                if (bcreated == false && bjoined == false)
                {
                    newServerBtn.Update(gameTime);
                    joinServerBtn.Update(gameTime);
                }
                if (bhelp == false)
                {
                    helpBtn.Update(gameTime);
                }
                if (bsettings == false)
                {
                    settingBtn.Update(gameTime);
                }
                exitBtn.Update(gameTime);
            }
            else
            {
                // Outside the main menu only the open page's button is live, so the page can only
                // be left through it.
                if (bhelp == true)
                {
                    returnBtn.Update(gameTime);
                }
                if (bsettings == true)
                {
                    OKBtn.Update(gameTime);
                }
            }
          
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isInMainManu)
            {
                if (bcreated == false && bjoined == false)
                {
                    newServerBtn.Draw(gameTime, spriteBatch);
                    joinServerBtn.Draw(gameTime, spriteBatch);
                }
                if (bhelp == false)
                {
                    helpBtn.Draw(gameTime, spriteBatch);
                }
                if (bsettings == false)
                {
                    settingBtn.Draw(gameTime, spriteBatch);
                }
                exitBtn.Draw(gameTime, spriteBatch);
            }
            else
            {
                // Shows the waiting text whenever a create or join flag is set while the main menu
                // is closed.
                if (bcreated == true || bjoined == true)
                {
                    DrawServerMsg(spriteBatch);
                }
                if (bhelp == true)
                {
                    drawHelpInfo(spriteBatch);
                    returnBtn.Draw(gameTime, spriteBatch);
                }
                if (bsettings == true)
                {
                    OKBtn.Draw(gameTime, spriteBatch);
                }
            }
            
         }
        //创建新的服务器
        private void CreateNewServer(object obj, EventArgs e)
        {
            try
            {
                bcreated = true;    //这两个标志为了防止重复点击按钮
                
                // The server is started before the client connects, so the host joins its own game
                // through the same client, at the address CTcpClient.GetIP returns.
                GlobalInfo.server = TcpServer.getInstance();
                GlobalInfo.server.run();
                GlobalInfo.client = CTcpClient.getInstance();
                // bjoined takes the connection result; a connect that returns false without
                // throwing leaves create and join hidden, because bcreated stays true.
                bjoined = GlobalInfo.client.ConnectToServer(CTcpClient.GetIP());

            }
            catch (Exception)
            {
                // Any exception during start-up or connection clears both flags, so the create and
                // join buttons come back for another attempt.
                bcreated = false;
                bjoined = false;
            }

        }
        //加入服务器
        private void JoinServer(object obj, EventArgs e)
        {
            bjoined = true;    //防止重复点击按钮
            GlobalInfo.client = CTcpClient.getInstance();
            // If ConnectToServer returns false, bjoined drops back and the create and join buttons
            // reappear on the next frame.
            bjoined = GlobalInfo.client.ConnectToServer(CTcpClient.GetIP());  //加入服务器

        }
        public void DrawServerMsg(SpriteBatch spriteBatch)
        {
            string s="Please wait...";
            spriteBatch.DrawString(font, s, new Vector2(161,161), Color.White);
            
        }
        private void helpBtnClick(object obj, EventArgs e)
        {
            // Leaving the main menu hands input to returnBtn until returnButtonClick restores it.
            isInMainManu = false;
            bhelp = true;

        }
        private void drawHelpInfo(SpriteBatch spriteBatch)   //显示帮助信息
        {
            string s = "help!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!";
            spriteBatch.DrawString(font, s, new Vector2(161, 161), Color.White);
        }
        /// <summary>
        /// Closes the game by asking the content manager's service provider for the Game service
        /// and calling Exit on it, which relies on the Game being registered there.
        /// </summary>
        private void exitButtonClick(object obj, EventArgs e)
        {
            ((Game)content.ServiceProvider.GetService(typeof(Game))).Exit();
        }
        private void settingBtnClick(object obj, EventArgs e)
        {
            // Hands input to OKBtn until OKButtonClick sets the flags back.
            isInMainManu = false;
            bsettings = true;
        }
        private void drawSettingInfo()
        { 
        
        }
        private void OKButtonClick(object obj, EventArgs e)
        {
            bsettings = false;
            isInMainManu = true;
        }
        private void returnButtonClick(object obj, EventArgs e)
        {
            bhelp = false;
            isInMainManu = true;
        }

    }
}
