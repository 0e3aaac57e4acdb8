/*
 * Keeps the last Animation given to PlayAnimation and draws its texture, so PlayAnimation must
 * come before Draw; as a struct, each copy keeps its own animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    /// <summary>
    /// Draws the animation it was last told to play.
    /// </summary>
    struct AnimationPlayer
    {
        private Animation animation;

        public void PlayAnimation(Animation animation)
        {
            this.animation = animation;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects effects)
        {
            // Origin zero puts the texture's top-left corner at position, drawn unscaled and
            // untinted.
            spriteBatch.Draw(animation.Texture, position, null, Color.White, 0f, Vector2.Zero, 1f, effects, 0f);
        }
    }
}
