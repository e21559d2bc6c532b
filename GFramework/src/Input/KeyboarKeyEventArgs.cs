/*
 * Carries the keys that went down or came up between two Keyboard.Update calls.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace GFramework.Input
{
    public class KeyboarKeyEventArgs : EventArgs
    {
        public Keys[] Keys { get; private set; }

        public KeyboarKeyEventArgs(Keys[] keys)
        {
            this.Keys = keys;
        }
    }
}
