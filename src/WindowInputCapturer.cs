/*
 * Subscribes to the game window's TextInput event and appends each key it keeps, as a Character,
 * to the static myCharacters list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameDemo;

namespace Nuclex
{
    /// <summary>
    /// Keeps the characters typed into the window, with Enter, Tab and Backspace, in
    /// myCharacters for FontInput to take.
    /// </summary>
    class WindowInputCapturer
    {
        /// <summary>
        /// Static, so every capturer appends to the same list.
        /// </summary>
        public static List<Character> myCharacters = new List<Character>();

        public WindowInputCapturer(IntPtr handle, Game game)
        {
            game.Window.TextInput += OnTextInput;
        }

        private void OnTextInput(object sender, TextInputEventArgs e)
        {
            Character c = new Character();
            c.Chars = e.Character;
            // Enter, Tab and Backspace are matched by key first because their characters are
            // control characters, which the last test would drop.
            if (e.Key == Keys.Enter)
                c.CharaterType = characterType.Enter;
            else if (e.Key == Keys.Tab)
                c.CharaterType = characterType.Tab;
            else if (e.Key == Keys.Back)
                c.CharaterType = characterType.BackSpace;
            else if (!char.IsControl(e.Character))
                c.CharaterType = characterType.Char;
            else
                return;
            myCharacters.Add(c);
        }
    }
}
