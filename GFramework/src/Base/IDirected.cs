using System;
using Microsoft.Xna.Framework;

namespace GFramework.Base
{
    /// <summary>
    /// Represents an object that has its position managed in a 3D space
    /// and has a direction vector.
    /// </summary>
    public interface IDirected : IPositioned
    {
        /// <summary>
        /// Gets or sets the normalized direction vector
        /// </summary>
        Vector3 Direction { get; set; }


        /// <summary>
        /// Raised when the direction changes
        /// </summary>
        event EventHandler<PositionChangedEventArgs> DirectionChanged;

        /// <summary>
        /// Rotates around all axes
        /// </summary>
        /// <param name="axisRotation">Vector containing the trequired rotations around the axes</param>
        void Rotate(Vector3 axisRotation);
        /// <summary>
        /// Rotates around all axes
        /// </summary>
        /// <param name="xrotation">The rotation around the X axis</param>
        /// <param name="yrotation">The rotation around the Y axis</param>
        /// <param name="zrotation">The rotation around the Z axis</param>
        void Rotate(float xrotation, float yrotation, float zrotation);

        /// <summary>
        /// Moves the position of the object based on the direction perpendicular 
        /// to the direction towards the direction to the left.
        /// </summary>
        /// <param name="distance">The total distance to move towards the left</param>
        void StrafeLeft(float distance);
        /// <summary>
        /// Moves the position of the object based on the direction perpendicular 
        /// to the direction towards the direction to the right.
        /// </summary>
        /// <param name="distance">The total distance to move towards the right</param>
        void StrafeRight(float distance);
        /// <summary>
        /// Moves the position of the object based on the direction 
        /// towards the direction forward.
        /// </summary>
        /// <param name="distance">The total distance to move towards to forward</param>
        void MoveForward(float distance);
        /// <summary>
        /// Moves the position of the object based on the direction 
        /// towards the direction backwards.
        /// </summary>
        /// <param name="distance">The total distance to move towards to backwards</param>
        void MoveBackward(float distance);
    }
}
