using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    /// <summary>
    /// One of the three players: the id the server gave it, its name, how many cards of each kind
    /// it holds, the cards it placed this round and how many lands it owns.
    /// </summary>
    class Player
    {
        public int id;
        public string name = string.Empty;
        public int[] CardNum = new int[9];
        public ArrayList buildCardList = new ArrayList();
        public ArrayList actionCardList = new ArrayList();
        public int ownLandNum;
        private SpriteFont font;

        public void Update(GameTime gameTime)
        {
            ownLandNum = 0;
            foreach (District district in GlobalInfo.districts)
            {
                if (district.ownerID == id)
                    ownLandNum++;
            }
        }

        // The info box: player 0 under the map, the opponents above their cards.
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (font == null)
                font = GlobalInfo.content.Load<SpriteFont>("Font");
            int nIdx = GlobalInfo.playerList.IndexOf(this);
            Vector2 position = nIdx == 0 ? new Vector2(5, 605) : new Vector2(5 + 810 * (nIdx - 1), 40);
            spriteBatch.DrawString(font, name, position, Color.White);
            spriteBatch.DrawString(font, "Land: " + ownLandNum, position + new Vector2(0, 20), Color.White);
        }
    }
}
