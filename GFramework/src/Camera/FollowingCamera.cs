using System;
using System.Linq;
using Microsoft.Xna.Framework;
using GFramework.Base;

namespace GFramework.Camera
{
    /// <summary>
    /// Represents a <see cref="ICamera"/> that follows its source.
    /// </summary>
    public class FollowingCamera : ICamera
    {
        Camera _camera;

        IDirected _source;

        /// <summary>
        /// Initializes a new instance of the <see cref="FollowingCamera"/> class.
        /// </summary>
        /// <param name="source">The source to follow</param>
        public FollowingCamera(IDirected source)
        {
            this._source = source;

            // The camera starts at the source and looks one direction vector ahead of it.
            _camera = new Camera(source.Position, source.Position + source.Direction);

            SetupEvents();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FollowingCamera"/> class.
        /// </summary>
        /// <param name="source">The source to follow</param>
        /// <param name="maxDistance">The maximum distance from its source</param>
        /// <param name="minDistance">The minimum distance from its source</param>
        public FollowingCamera(IDirected source, float maxDistance, float minDistance)
        {
            this._source = source;

            // Same start as the other constructor, with distance limits passed through to the
            // inner camera.
            _camera = new Camera(source.Position, source.Position + source.Direction,
                minDistance, maxDistance);

            SetupEvents();
        }

        /// <summary>
        /// Subscribes to the source, which then holds a reference to this camera for as long as the
        /// handlers stay attached.
        /// </summary>
        void SetupEvents()
        {
            _source.PositionChanged += new EventHandler<PositionChangedEventArgs>(source_PositionChanged);
            _source.DirectionChanged += new EventHandler<PositionChangedEventArgs>(source_DirectionChanged);
        }

        void source_DirectionChanged(object sender, PositionChangedEventArgs e)
        {
            // The new direction goes straight to the inner camera; the position is not touched.
            _camera.Direction = e.NewValue;
        }

        void source_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Only the inner camera moves; the source is not written back. The change is passed
            // on, since this camera's position is its source's.
            _camera.Position = e.NewValue;
            if (PositionChanged != null)
                PositionChanged(this, e);
        }

        #region Public Properties

        /// <summary>
        /// Gets the 'view' <see cref="Matrix"/>
        /// </summary>
        public Matrix View { get { return _camera.View; } }
        /// <summary>
        /// Gets the 'projection' <see cref="Matrix"/>
        /// </summary>
        public Matrix Projection { get { return _camera.Projection; } }
        /// <summary>
        /// Gets the camera's <see cref="BoundingFrustum"/>
        /// </summary>
        public BoundingFrustum Frustum { get { return _camera.Frustum; } }

        #endregion Public Properties

        #region ICamera Members

        /// <summary>
        /// Gets the ID of the Camera.
        /// </summary>
        public Guid ID { get { return _camera.ID; } }

        #endregion

        #region IPositioned Members

        /// <summary>
        /// Gets or sets the Camera's position.
        /// </summary>
        public Vector3 Position { get { return _source.Position; } set { _source.Position = value; } }
        /// <summary>
        /// Raised when the Camera's position changes.
        /// </summary>
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        #endregion
    }
}
