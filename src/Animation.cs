using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    /// <summary>
    /// A texture for an AnimationPlayer to play. The game's textures are one frame each, so
    /// frameTime and isLooping have nothing to step through.
    /// </summary>
    class Animation
    {
        public Texture2D Texture;

        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            Texture = texture;
        }
    }
}
