/*
 * Carries how much the wheel's cumulative value changed since the previous MouseIO update, and the
 * MouseIO that raised the event.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace GFramework.Input
{
    public class MouseScrolledEventArgs : EventArgs
    {
        public int Delta { get; private set; }
        public MouseIO Manager { get; private set; }

        public MouseScrolledEventArgs(int delta, MouseIO mouse)
        {
            Delta = delta;
            Manager = mouse;
        }
    }
}
