/*
 * Event data holding a position's previous and new Vector3 values, fixed at construction and
 * read-only outside this class.
 */
using Microsoft.Xna.Framework;
using System;


namespace GFramework.Base
{
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(Vector3 oldPos, Vector3 newPos)
        {
           OldValue = oldPos;
           NewValue = newPos;
        }
        public Vector3 OldValue { get; private set; }
        public Vector3 NewValue { get; private set; }
    }
}
