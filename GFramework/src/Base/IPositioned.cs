using System;
using Microsoft.Xna.Framework;

namespace GFramework.Base
{
    /// <summary>
    /// Represents an object that is managed in a 2D or 3D space.
    /// </summary>
    public interface IPositioned
    {
        /// <summary>
        /// Gets or sets the position of the object
        /// </summary>
        Vector3 Position { get; set; }


        /// <summary>
        /// Raised when the position changes
        /// </summary>
        event EventHandler<PositionChangedEventArgs> PositionChanged;
    }
}
