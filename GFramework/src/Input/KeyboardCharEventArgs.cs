/*
 * Carries the character from a held key, null when it has no mapping, and every key held at that
 * poll.
 */
using Microsoft.Xna.Framework.Input;
using System;

namespace GFramework.Input
{
    public class KeyboardCharEventArgs : EventArgs
    {
        public char? Char { get; private set; }
        public Keys[] Keys { get; private set; }

        public KeyboardCharEventArgs(char? key, Keys[] kSt)
        {
            this.Char = key;
            this.Keys = kSt;
        }
    }
}
