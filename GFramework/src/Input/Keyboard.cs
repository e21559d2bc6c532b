/*
 * Polls the keyboard on each Update and compares it with the previous poll to raise KeysDown for
 * new keys and KeysUp for released ones. Keys held across two polls raise KeyPressed at most once
 * per 100 ms of accumulated game time. The shift flag set in Update is read by KeyToChar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GFramework.Input.Languages;
using System.Threading;

namespace GFramework.Input
{
    public class Keyboard
    {
        #region "Events"

        public event EventHandler<KeyboarKeyEventArgs> KeysDown;
        public event EventHandler<KeyboarKeyEventArgs> KeysUp;
        public event EventHandler<KeyboardCharEventArgs> KeyPressed;

        #endregion

        #region "Fields"

        private KeyboardState _lastState;
        private KeyboardState _currState;

        private bool _shiftDown;

        private float _holdWait = 100f;
        private float _holdTimer;

        #endregion 

        public void Update(GameTime time)
        {
            _currState = Microsoft.Xna.Framework.Input.Keyboard.GetState();

            _shiftDown = _currState.IsKeyDown(Keys.LeftShift) || _currState.IsKeyDown(Keys.RightShift);

            Keys[] lPressed = _lastState.GetPressedKeys();
            Keys[] cPressed = _currState.GetPressedKeys();

            IEnumerable<Keys> keysDown = cPressed.Except(lPressed);
            IEnumerable<Keys> keysUp = lPressed.Except(cPressed);
            // Keys down in both polls; a key's first frame never counts here.
            IEnumerable<Keys> charKeysHolded = cPressed.Except(keysDown);

            if (KeysDown != null && keysDown.Count() > 0)
            {
                KeyboarKeyEventArgs e = new KeyboarKeyEventArgs(keysDown.ToArray());
                KeysDown(this, e);
            }

            if (KeysUp != null && keysUp.Count() > 0)
            {
                KeyboarKeyEventArgs e = new KeyboarKeyEventArgs(keysUp.ToArray());
                KeysUp(this, e);
            }

            // At about 16 ms per frame the timer passes 100 after 7 frames (112); it keeps growing
            // while nothing is held, so the first held frame after a pause fires at once.
            _holdTimer += time.ElapsedGameTime.Milliseconds;

            if (KeyPressed != null && charKeysHolded.Count() > 0 && _holdTimer > _holdWait)
            {
                // Only the last held key becomes the character; it is null when that key is Shift,
                // and the event is still raised.
                char? c = KeyToChar(charKeysHolded.Last());
                KeyboardCharEventArgs e = new KeyboardCharEventArgs(c, charKeysHolded.ToArray());
                KeyPressed(this, e);
                _holdTimer = 0f;
            }

            _lastState = _currState;
        }

        /// <summary>
        /// Returns null for keys without a mapping, such as numeric keypad digits; outside Update
        /// it uses the last poll's shift state.
        /// </summary>
        public char? KeyToChar(Keys key)
        {
            byte keyValue = (byte)key;
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();

            // Keys.A to Keys.Z are 65 to 90, the ASCII capitals. Under Russian the table gives
            // lowercase Cyrillic regardless of shift, and unmapped keys fall through below.
            if (language != "ru" && (keyValue > 64 && keyValue < 91))
                return _shiftDown ? (char)key : Char.ToLower((char)key);

            else if (language == "ru" && RuKeyHelper.Mapping.ContainsKey(key))
                return RuKeyHelper.Mapping[key];

            // Keys.D0 to Keys.D9 are 48 to 57, the ASCII digits, so the cast yields the digit.
            if (keyValue > 47 && keyValue < 58)
            {
                switch ((char)key)
                {
                    case '0':
                        return _shiftDown ? ')' : '0';

                    case '1':
                        return _shiftDown ? '!' : '1';

                    case '2':
                        return _shiftDown ? '@' : '2';

                    case '3':
                        return _shiftDown ? '#' : '3';

                    case '4':
                        return _shiftDown ? '$' : '4';

                    case '5':
                        return _shiftDown ? '%' : '5';

                    case '6':
                        return _shiftDown ? '^' : '6';

                    case '7':
                        return _shiftDown ? '&' : '7';

                    case '8':
                        return _shiftDown ? '*' : '8';

                    case '9':
                        return _shiftDown ? '(' : '9';
                }
            }

            switch (key)
            {
                case Keys.Space:        return ' ';
                case Keys.Decimal:      return '.';
                case Keys.Add:          return '+';
                case Keys.Subtract:     return '-';
                case Keys.OemSemicolon: return _shiftDown ? ':' : ';';
                case Keys.OemQuotes:    return _shiftDown ? '"' : '\'';
                case Keys.OemPeriod:    return _shiftDown ? '>' : '.';
                case Keys.OemComma:     return _shiftDown ? '<' : ',';
                case Keys.OemQuestion:  return _shiftDown ? '?' : '/';
                case Keys.OemPipe:      return _shiftDown ? '|' : '\\';
                case Keys.OemPlus:      return _shiftDown ? '+' : '=';
                case Keys.OemMinus:     return _shiftDown ? '_' : '-';
                case Keys.OemOpenBrackets:  return _shiftDown ? '{' : '[';
                case Keys.OemCloseBrackets: return _shiftDown ? '}' : ']';
                case Keys.OemTilde:     return _shiftDown ? '~' : '`';

                default: return null;
            }
        }
    }
}
