/*
 * Counts down the seconds given to StartTiming by subtracting each frame's elapsed time, sets
 * IsEnd once the count drops below zero, and draws the remaining whole seconds in red at position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    class CountDown
    {
        private SpriteFont font;
        private double time;

        public Vector2 position;
        private bool bEnd = true;

        public bool IsEnd
        {
            get { return bEnd; }
        }

        public CountDown(GameFlow gameFlow, Vector2 position)
        {
            this.time = 0;
            this.position = position;
            font = GlobalInfo.content.Load<SpriteFont>("Timing");
        }

        public void Update(GameTime gameTime)
        {
            if (time < 0 || bEnd == true)
            {
                return;
            }
            time -= gameTime.ElapsedGameTime.TotalSeconds;
            if (time < 0)
                bEnd = true;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The cast truncates, so 2.7 seconds left shows as 2 and the last fraction of a second
            // shows as 0.
            spriteBatch.DrawString(font, ((int)time).ToString(), position, Color.Red);
        }

        public void StartTiming(double time)
        {
            // Non-positive times are ignored, leaving any running count untouched.
            if (time > 0)
            {
                this.time = time;
                bEnd = false;
            }
        }

    }
}
