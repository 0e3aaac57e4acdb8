/*
 * Implements a clickable image button driven by the shared GlobalInfo.mouse state. Update compares
 * the current and previous left-button states to find press and release edges, swaps between the
 * release and press textures, and fires OnClick and a click sound only when a press that began
 * inside the bounds is released inside them. The hit area is the release texture's size times
 * Scall, matching how Draw scales the image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameDemo
{
    class MyButton
    {
        public Vector2 position = Vector2.Zero;
        private Vector2 size;
        /// <summary>
        /// Taken from GlobalInfo.mouse when the button is built, so that object must exist before
        /// any button is constructed.
        /// </summary>
        private readonly MyMouse mouse = GlobalInfo.mouse;
        private Texture2D texture;
        private Texture2D release_texture = null;
        public Texture2D Release_Texture
        {
            get { return release_texture; }
            set
            {
                release_texture = value;
                // The shown image is replaced right away only while the left button is up;
                // otherwise the new texture appears when Update, IsEnable or IsHide next resets
                // the image.
                if (mouse.curLeftState == MyMouseState.LeftButtonReleased)
                    texture = release_texture;
            }
        }
        private Texture2D press_texture = null;
        public Texture2D Press_Texture
        {
            get { return press_texture; }
            set
            {
                press_texture = value;
                if (mouse.curLeftState == MyMouseState.LeftButtonPressed)
                    texture = press_texture == null ? release_texture : press_texture;
            }
        }

        private float scall = 1;
        public float Scall
        {
            get { return scall; }
            set 
            {
                scall = value;
                // Size always derives from the release texture: a 100 by 40 image at Scall 1.5
                // gives a 150 by 60 hit area.
                size.X = release_texture.Width * scall;
                size.Y = release_texture.Height * scall;
            }
        }

        private EventHandler onClick = null;
        public EventHandler OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        private bool bPress = false;
        private bool bEnable = true;
        public bool IsEnable
        {
            get { return bEnable; }
            set
            {
                bEnable = value;
                // Disabling resets the image to the release texture, since Update stops running
                // and could not do so later.
                if (bEnable == false)
                {
                    texture = release_texture;
                }
            }
        }
        private bool bHide = false;
        public bool IsHide
        {
            get { return bHide; }
            set
            {
                bHide = value;
                if (bHide == true)
                {
                    texture = release_texture;
                }
            }
        }

        public MyButton(Texture2D release_texture, Texture2D press_texture)
        {
            this.release_texture = release_texture;
            this.press_texture = press_texture;
            texture = release_texture;
            // The release texture is required: its size becomes the initial hit area.
            size = new Vector2(release_texture.Width, release_texture.Height);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (bHide == false && texture != null)
                spriteBatch.Draw(texture, position,
                           new Rectangle(0, 0, texture.Width, texture.Height),
                           Color.White,
                           0f,
                           new Vector2(0, 0),
                           scall,
                           SpriteEffects.None,
                           0);
        }

        public void Update(GameTime gameTime)
        {
            if (GlobalInfo.isActive == false)
                return;

            if (bEnable == false || bHide == true)
                return;
            if (IsInDistrict(mouse.Position))
            {
                // A press edge inside the bounds arms the button; holding the button down does
                // nothing further, because preLeftState is then pressed too.
                if (mouse.curLeftState == MyMouseState.LeftButtonPressed
                    && mouse.preLeftState == MyMouseState.LeftButtonReleased)
                {
                    texture = press_texture == null ? release_texture : press_texture;
                    bPress = true;
                }
                else
                    if (mouse.curLeftState == MyMouseState.LeftButtonReleased
                        && mouse.preLeftState == MyMouseState.LeftButtonPressed)
                    {
                        texture = release_texture;
                        // bPress guards the click, so a press that started outside and was
                        // released inside does not fire.
                        if (bPress == true)
                        {
                            bPress = false;
                            GlobalInfo.buttonClickSound.Play();
                            if (OnClick != null)
                                OnClick(this, null);
                        }
                    }
            }
            else
            {
                // Moving off the button while pressed disarms it, so returning and releasing
                // inside no longer clicks.
                if (bPress == true)
                {
                    texture = release_texture;
                    bPress = false;
                }
            }

        }

        public bool IsInDistrict(Vector2 position)
        {
            // Edges are exclusive: at position (380, 300) with size 200 by 50, X must lie strictly
            // between 380 and 580.
            if (position.X > this.position.X &&
                position.X < this.position.X + size.X &&
                position.Y > this.position.Y &&
                position.Y < this.position.Y + size.Y)
                return true;
            return false;
        }
    }
}
