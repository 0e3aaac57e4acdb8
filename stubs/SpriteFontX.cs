// Stand-in for the SpriteFontX text renderer, which no package registry serves. It draws text of
// any characters through FontStashSharp on a TrueType font of this machine's DejaVu family.
using System.IO;
using FontStashSharp;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class SpriteFontX
    {
        internal SpriteFontBase font;

        /// <summary>
        /// fontName is a DejaVu font file's name without ".ttf"; "" is DejaVu Sans.
        /// </summary>
        public SpriteFontX(string fontName, float size, GraphicsDeviceManager graphics)
        {
            FontSystem fontSystem = new FontSystem();
            fontSystem.AddFont(File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + (fontName == "" ? "DejaVuSans" : fontName) + ".ttf"));
            font = fontSystem.GetFont(size);
        }

        /// <summary>
        /// Readies the glyphs of text before it is drawn.
        /// </summary>
        public void AddText(string text)
        {
            font.MeasureString(text);
        }
    }

    public static class SpriteFontXExtensions
    {
        public static void DrawStringX(this SpriteBatch spriteBatch, SpriteFontX spriteFontX, string text, Vector2 position, Color color)
        {
            spriteBatch.DrawString(spriteFontX.font, text, position, color);
        }
    }
}
