/*
 * Event data raised by MouseIO. AllMouseChanges holds only the raising MouseIO, so drag handlers
 * read the mouse through it. MouseMovedEventArgs adds the mouse points from the previous and the
 * current update.
 */
using System;
using Microsoft.Xna.Framework;

namespace GFramework.Input
{
    public class AllMouseChanges : EventArgs
    {
        public MouseIO Manager { get; private set; }

        public AllMouseChanges(MouseIO mouse)
        {
            Manager = mouse;
        }
    }

    public class MouseMovedEventArgs : EventArgs
    {
        public MouseIO Manager { get; private set; }

        public Point PrevPosition { get; private set; }

        public Point CurrentPosition { get; private set; }

        /// <summary>
        /// Equals CurrentPosition minus PrevPosition, as a vector.
        /// </summary>
        public Vector2 MovedDelta { get; private set; }

        public MouseMovedEventArgs(Point prev, Point curr, Vector2 delta, MouseIO mouse)
        {
            Manager = mouse;
            PrevPosition = prev;
            CurrentPosition = curr;
            MovedDelta = delta;
        }
    }


   
}
