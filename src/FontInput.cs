/*
 * Turns typed characters collected by Nuclex.WindowInputCapturer into a player-name string drawn
 * over an input box. Update walks the shared static list and marks each entry IsUsed after
 * handling it, so every keystroke is applied once even though the list persists between frames.
 * Enter copies the text to GlobalInfo.player.name and sets GlobalInfo.bCreatePlayer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nuclex;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content; 
namespace GameDemo
{
    class FontInput
    {
        WindowInputCapturer wic;
        Microsoft.Xna.Framework.SpriteFontX sfx;
        Texture2D inputtext;
        string showText = string.Empty;
        public FontInput(Game game, GraphicsDeviceManager graphics)
        {
            wic = new Nuclex.WindowInputCapturer(game.Window.Handle, game);
            sfx = new Microsoft.Xna.Framework.SpriteFontX("", 18, graphics);
            inputtext = GlobalInfo.content.Load<Texture2D>("inputImage");
        }

        public void Update(GameTime gameTime)
        {
            List<Character> list = WindowInputCapturer.myCharacters;
            foreach (var c in list)
            {
                if (!c.IsUsed)
                {
                    if (c.CharaterType == characterType.Char)
                    {
                        // Only ordinary characters are also passed to sfx.AddText; tabs and
                        // backspaces change showText alone.
                        sfx.AddText(c.Chars.ToString());
                        showText = showText + c.Chars.ToString();
                    }
                    else if (c.CharaterType == characterType.Enter)
                    {                       
                        // Enter does not clear showText, so a later Enter stores the same name
                        // again.
                        GlobalInfo.player.name = showText;
                        GlobalInfo.bCreatePlayer = true;
                    }
                    else if (c.CharaterType == characterType.Tab)
                    {
                        showText = showText + "    ";
                    }
                    else if (c.CharaterType == characterType.BackSpace)
                    {
                        showText = SubStringHelper.BackSpaceString(showText);
                    }
                    c.IsUsed = true;
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The box and the text share the corner (250, 200), so the black text starts at the
            // box's top-left.
            spriteBatch.Draw(inputtext, new Vector2(250, 200), Color.White);
            spriteBatch.DrawStringX(sfx, showText, new Vector2(250, 200), Color.Black);
            
        }
    }

}
