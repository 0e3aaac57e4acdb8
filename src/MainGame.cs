using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    /// <summary>
    /// The game screen: the map and its lands, the board of cards with the players' info, and
    /// the rounds of GameFlow.
    /// </summary>
    class MainGame
    {
        public Game game;
        public GameFlow gameFlow;

        public MainGame(Game game)
        {
            this.game = game;
        }

        public void Update(GameTime gameTime)
        {
            // The rounds take the players' ids, which come with the start message.
            if (gameFlow == null)
            {
                gameFlow = new GameFlow(this);
                gameFlow.Start();
            }
            GlobalInfo.map.Update(gameTime);
            foreach (District district in GlobalInfo.districts)
            {
                district.Update(gameTime);
            }
            GlobalInfo.operatingBoard.Update(gameTime);
            gameFlow.Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (gameFlow == null)
                return;
            GlobalInfo.map.Draw(gameTime, spriteBatch);
            foreach (District district in GlobalInfo.districts)
            {
                district.Draw(gameTime, spriteBatch);
            }
            GlobalInfo.operatingBoard.Draw(gameTime, spriteBatch);
            gameFlow.Draw(gameTime, spriteBatch);
        }
    }
}
