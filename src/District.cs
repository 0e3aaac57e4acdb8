/*
 * Holds one land region of the map with its owner, money and ecology values and attribute, and a
 * texture played through Animation and AnimationPlayer at position. isInDistrict hit-tests a point
 * against the texture's pixels, so transparent parts of the bounding rectangle do not count.
 */
using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    class District
    {
        public Attribute attribute;
        public int ownerID = 0;
        public int moneyValue = 0;
        public int ecologyValue = 0;
        public ArrayList area;

        public Texture2D texture;
        public int landID;

        private Animation animation;
        public Vector2 position;
        private AnimationPlayer sprite;

        private int width, height;
        public District(int landID, int ownerID, Texture2D texture, Attribute attribute)
        {
            this.landID = landID;
            this.ownerID = ownerID;
            this.texture = texture;
            this.attribute = attribute;
            this.animation = new Animation(texture, 0.1f, true);

            this.width = texture.Width;

            this.height = texture.Height;
            initArea();
        }

        private void initArea()
        {

        }

        public bool isInDistrict(Vector2 point)
        {            
            // The box test uses strict inequalities, then reads the one pixel under the point;
            // with position (100, 50) the point (110, 60) samples texel (10, 10) and counts only
            // if its alpha is non-zero.
            if (point.X < position.X + width && point.X > position.X &&
                point.Y < position.Y + height && point.Y > position.Y)
            {
                Color[] clr = new Color[1];
                texture.GetData<Color>(0, new Rectangle((int)(point.X - position.X), (int)(point.Y - position.Y), 1, 1), clr, 0, 1);
                if (clr[0].A != 0)
                    return true;
            }
            return false;
        }

        public void setTexture(Texture2D texture) 
        { 
            this.texture = texture;
            // Width, height and the animation's texture are refreshed together so that hit tests
            // and drawing follow the new image.
            this.width = texture.Width;
            this.height = texture.Height;
            this.animation.Texture = texture;
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
           sprite.Draw(gameTime, spriteBatch, position, SpriteEffects.None);
        }

        public void Update(GameTime gameTime)
        {
            this.sprite.PlayAnimation(animation);
        }
    }
}
