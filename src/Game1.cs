using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
//using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameDemo;

namespace GameDemo
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        CLogin login;
        FontInput fontinput;

        SpriteFont spf;
        Texture2D gameIni;
        string inputHint;
        MainGame mainGame;
        public static bool isLogined = false;
        /// <summary>
        /// Back buffer is fixed at 900x700; Map hard-codes a 900x600 play area, so the bottom 100
        /// pixels are left outside the map.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // Registers the game under typeof(Game) so code handed only the service container can
            // still reach it.
            Services.AddService(typeof(Game), this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferFormat = SurfaceFormat.Bgr32;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            graphics.PreferredBackBufferWidth = 900;
            graphics.PreferredBackBufferHeight = 700;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // isLogined is static, so it is reset here rather than relying on its initializer if
            // content is loaded again.
            isLogined = false;
            // GlobalInfo.init has to run before MainGame and the screens below are built, because
            // classes such as Map and Step2 copy GlobalInfo fields when they are constructed.
            GlobalInfo.init(this.Services);
            mainGame = new MainGame(this);

            login = new CLogin(this.Services, graphics);
            fontinput = new FontInput(this, graphics);
            inputHint = "Please input your user name: ";
            spf = Content.Load<SpriteFont>(@"Font");
            gameIni = Content.Load<Texture2D>(@"GameIni");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // server can be null, as Step4 also checks, and ?. skips the close in that case.
            GlobalInfo.server?.CloseServer();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();
            // Window focus is copied every frame so other code can read it from GlobalInfo without
            // a Game reference.
            GlobalInfo.isActive = this.IsActive;
            GlobalInfo.mouse.Update(gameTime);
            // Three phases run in order: name entry until bCreatePlayer is set, then login until
            // isLogined is set, then the main game. Only the active phase is updated.
            if (!GlobalInfo.bCreatePlayer) 
            {
                fontinput.Update(gameTime);
            }
            else
            {
                if (!isLogined)
                {
                    login.Update(gameTime);
                }
                else
                {                    
                    mainGame.Update(gameTime);
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // A single Begin/End pair wraps every child Draw, so children must draw into this
            // batch and never call Begin themselves.
            spriteBatch.Begin();
            if (!GlobalInfo.bCreatePlayer)
            {
                spriteBatch.Draw(gameIni, new Vector2(0, 0), Color.White);
                spriteBatch.DrawString(spf, inputHint, new Vector2(0, 200), Color.White);
                fontinput.Draw(gameTime,spriteBatch);
            }
            else
            {
                if (!isLogined)
                {
                    spriteBatch.Draw(gameIni, new Vector2(0, 0), Color.White);
                    login.Draw(gameTime, spriteBatch);
                }
                else
                {
                    mainGame.Draw(gameTime, spriteBatch);
                }
                // The cursor is drawn after the phase content so it stays on top.
                GlobalInfo.mouse.Draw(gameTime, spriteBatch);
                
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
