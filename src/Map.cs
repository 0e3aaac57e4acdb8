/*
 * Represents the full-screen map as a clickable area. It draws its texture stretched over a fixed
 * 900 by 600 rectangle and turns a left press followed by a release, both inside its bounds, into
 * one OnClick event. It reads the shared mouse state on each Update, so Update must run every
 * frame for the edge detection to work.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameDemo;

namespace GameDemo
{
    class Map
    {        
        private Texture2D texture;
        private Vector2 position;
        private int width;
        private int height;
        private Animation animation;
        private AnimationPlayer spirite;
        private Rectangle backRec;
        public EventHandler OnClick { get { return onClick; } set { onClick = value; } }
        private EventHandler onClick = null;

        private readonly MyMouse mouse = GlobalInfo.mouse;
        /// <summary>
        /// Set on a left press inside the area and cleared when the pointer leaves it, so a press
        /// that drags out and back never fires a click.
        /// </summary>
        private bool bPress = false;

        public Map(Texture2D texture, Vector2 position)
        {
            this.position = position;
            this.texture = texture;
            width = 900;
            height = 600;
            this.backRec = new Rectangle(0,0,width,height);
            this.animation = new Animation(texture, 0.1f, true);
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Drawn at the origin through backRec, not at position.
            spriteBatch.Draw(texture, backRec,
                    Color.White);
        }
        public void Update(GameTime gameTime)
        {            
            spirite.PlayAnimation(animation);
            if (IsInDistrict(mouse.Position))
            {
                if (MyMouseState.LeftButtonPressed == mouse.curLeftState && mouse.preLeftState == MyMouseState.LeftButtonReleased)
                {
                    this.bPress = true;
                }
                else if (mouse.curLeftState == MyMouseState.LeftButtonReleased && mouse.preLeftState == MyMouseState.LeftButtonPressed)
                {
                    if (bPress)
                    {
                        this.bPress = false;
                        if (OnClick != null)
                            OnClick.Invoke(this, null);
                    }
                }
            }
            else
            {
                bPress = false;
            }
        }
        public bool IsInDistrict(Vector2 point)
        {
            // Bounds are exclusive on all sides: with position (0,0), a point at X 0 or X 900 is
            // outside.
            if (point.X < this.position.X + this.width && point.X > position.X &&
                    point.Y < this.position.Y + this.height && point.Y > position.Y)
            {
                return true;
            }
            return false;
        }
    }
}
