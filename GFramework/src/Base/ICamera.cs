using System;
using Microsoft.Xna.Framework;

namespace GFramework.Base
{
    /// <summary>
    /// Represents a camera.
    /// </summary>
    public interface ICamera : IPositioned
    {
        /// <summary>
        /// Gets the 'view' <see cref="Matrix"/>
        /// </summary>
        Matrix View { get; }
        /// <summary>
        /// Gets the 'projection' <see cref="Matrix"/>
        /// </summary>
        Matrix Projection { get; }

        /// <summary>
        /// Gets the frustum of the camera for culling purposes.
        /// </summary>
        BoundingFrustum Frustum { get; }

        /// <summary>
        /// Gets the ID of the camera.
        /// </summary>
        Guid ID { get; }
    }
}
