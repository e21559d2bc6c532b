/*
 * Carries the mouse buttons that changed in one update, combined as flags, together with the
 * MouseIO that raised the event.
 */
using System;

namespace GFramework.Input
{
    public class MouseButtonEventArgs : EventArgs
    {
        public MouseButtons Buttons { get; private set; }
        public MouseIO Manager { get; private set; }

        #region ctor

        public MouseButtonEventArgs(MouseButtons buttons, MouseIO mouseIo)
        {
            Buttons = buttons;
            Manager = mouseIo;
        }

        #endregion
    }
}
