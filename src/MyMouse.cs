/*
 * Samples the mouse once a frame into a current and a previous state per button, so readers can
 * compare the two to find a press or a release. The position and the drawn cursor follow the
 * sampled point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameDemo
{
    enum MyMouseState
    {
        LeftButtonPressed,
        LeftButtonReleased,
        RightButtonPressed,
        RightButtonReleased
    }

    /// <summary>
    /// The mouse as the screens read it: its position, the buttons this frame and the frame
    /// before, and the cursor it draws.
    /// </summary>
    class MyMouse
    {
        public Vector2 Position = Vector2.Zero;
        /// <summary>
        /// All states start released, so a button already held at the first Update shows as a new
        /// press.
        /// </summary>
        public MyMouseState curLeftState = MyMouseState.LeftButtonReleased;
        public MyMouseState preLeftState = MyMouseState.LeftButtonReleased;
        public MyMouseState curRightState = MyMouseState.RightButtonReleased;
        public MyMouseState preRightState = MyMouseState.RightButtonReleased;
        private Texture2D texture;

        public MyMouse()
        {
            texture = GlobalInfo.content.Load<Texture2D>("cursor");
        }

        public void Update(GameTime gameTime)
        {
            MouseState state = Mouse.GetState();
            // Save the previous states before sampling, or both would hold this frame's buttons
            // and no change could show.
            preLeftState = curLeftState;
            preRightState = curRightState;
            Position = new Vector2(state.X, state.Y);
            curLeftState = state.LeftButton == ButtonState.Pressed ? MyMouseState.LeftButtonPressed : MyMouseState.LeftButtonReleased;
            curRightState = state.RightButton == ButtonState.Pressed ? MyMouseState.RightButtonPressed : MyMouseState.RightButtonReleased;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, Color.White);
        }
    }
}
