/*
 * Holds a camera's position and a unit orientation quaternion, derives its forward, up and right
 * vectors from that quaternion, and builds the View and Projection matrices. Every change of
 * Position or Direction, and every rotation, raises PositionChanged or DirectionChanged. The
 * constructor subscribes Camera_Moved to both, so View follows each move. Projection is rebuilt
 * when Angle or MinDistance changes, using the viewport aspect ratio read at that moment.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GFramework.Base;

namespace GFramework.Camera
{
    public class Camera : IDirected, ICamera, IPositioned
    {
        #region "Fields"

        private Vector3 _position;
        private Quaternion _orientation;

        private float _minDistance;
        private float _maxDistance;

        #region "Events"

        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<PositionChangedEventArgs> DirectionChanged;

        #endregion

        #endregion 

        #region "Properties"

        public Guid ID { get; private set; }

        public Vector3 Position
        {
            get
            {
                return _position;
            }
            set
            {
                Vector3 oldPos = _position;
                _position = value;

                if (PositionChanged != null)
                {
                    PositionChangedEventArgs e = new PositionChangedEventArgs(oldPos, _position);
                    PositionChanged(this, e);
                }
            }
        }

        public Vector3 Direction 
        {
            get
            { 
                Vector3 d = Vector3.Zero;
                // Negated third column of the quaternion's rotation matrix, the local forward axis
                // (0,0,-1) turned into world space; the identity quaternion gives (0,0,-1).
                d.X = -2 * (_orientation.X * _orientation.Z + _orientation.W * _orientation.Y);
                d.Y = 2 * (_orientation.W * _orientation.X - _orientation.Y * _orientation.Z);
                d.Z = (_orientation.X * _orientation.X) + (_orientation.Y * _orientation.Y) - ((_orientation.Z * _orientation.Z) + (_orientation.W * _orientation.W));

                Vector3.Normalize(ref d, out d);
                return d;
            }
            set 
            {
                Vector3 oldDir = Direction;

                // CreateLookAt yields the world-to-camera matrix, so inverting it gives the
                // camera's world rotation for the quaternion; only the direction of value matters,
                // not its length.
                Matrix m = Matrix.CreateLookAt(Position, Position + value, Vector3.Up);

                m = Matrix.Invert(m);

                _orientation = Quaternion.CreateFromRotationMatrix(m);

                if (DirectionChanged != null)
                {
                    PositionChangedEventArgs e = new PositionChangedEventArgs(oldDir, Direction);
                    DirectionChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Built fresh on each read from the current View and Projection.
        /// </summary>
        public BoundingFrustum Frustum
        {
            get
            {
                return new BoundingFrustum(View * Projection);
            }
        }

        public Matrix View { get; private set; }

        public Matrix Projection { get; private set; }

        #endregion 

        #region "Methods"

        public void RotateClockwise(float angle)
        {
            Vector3 oldDir = Direction;

            // Multiplying on the right applies the turn in the camera's own frame, so this rolls
            // around the current viewing direction.
            _orientation *= Quaternion.CreateFromAxisAngle(Vector3.Forward, angle);
            Quaternion.Normalize(ref _orientation, out _orientation);

            if (DirectionChanged != null)
            {
                PositionChangedEventArgs e = new PositionChangedEventArgs(oldDir, Direction);
                DirectionChanged(this, e);
            }
        }

        public void Rotate(Vector3 axisRotation)
        {
            Vector3 oldDir = Direction;

            // X becomes pitch, Y yaw and Z roll, in radians, composed in the camera's own frame.
            Quaternion q = Quaternion.CreateFromYawPitchRoll(axisRotation.Y, axisRotation.X, axisRotation.Z);
            _orientation *= q;

            // Normalize to prevent unwanted scaling
            _orientation.Normalize();

            if (DirectionChanged != null)
            {
                PositionChangedEventArgs e = new PositionChangedEventArgs(oldDir, Direction);
                DirectionChanged(this, e);
            }
        }

        public void Rotate(float xrotation, float yrotation, float zrotation)
        {
            Rotate(new Vector3(xrotation, yrotation, zrotation));
        }

        public void RotateUp(float angle)
        {
            Vector3 oldDir = Direction;

            _orientation *= Quaternion.CreateFromAxisAngle(Vector3.Right, angle);
            Quaternion.Normalize(ref _orientation, out _orientation);

            if (DirectionChanged != null)
            {
                PositionChangedEventArgs e = new PositionChangedEventArgs(oldDir, Direction);
                DirectionChanged(this, e);
            }
        }

        public void StrafeLeft(float distance)
        {
            // Goes through the Position setter, so PositionChanged fires and View is rebuilt.
            Position -= distance * Right;
        }

        public void StrafeRight(float distance)
        {
            Position += distance * Right;
        }

        public void MoveForward(float distance)
        {
            Position += distance * Direction;
        }

        public void MoveBackward(float distance)
        {
            Position -= distance * Direction;
        }
        #endregion 

        /// <summary>
        /// Vertical field of view in radians; PiOver4 is 45 degrees.
        /// </summary>
        private float _angle = MathHelper.PiOver4;

        public float Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                _angle = value;
                // Projection depends on the field of view, so it is rebuilt at once, as it is
                // when MinDistance changes.
                RecalculateProjection();
            }
        }


        /// <summary>
        /// Up and Right are not normalized; they are unit length only while the quaternion is,
        /// which the rotation methods keep by normalizing.
        /// </summary>
        public Vector3 Up
        {
            get
            {
                float x = 2 * ((_orientation.X * _orientation.Y) - (_orientation.Z * _orientation.W));
                float y = ((_orientation.Y * _orientation.Y) + (_orientation.W * _orientation.W)) - ((_orientation.Z * _orientation.Z) + (_orientation.X * _orientation.X));
                float z = 2 * ((_orientation.Y * _orientation.Z) + (_orientation.X * _orientation.W));
            
                return new Vector3(x, y, z);
            }
        }

        public Vector3 Right
        {
            get
            {
                float x = (_orientation.X * _orientation.X) + (_orientation.W * _orientation.W) - ((_orientation.Z * _orientation.Z) + (_orientation.Y * _orientation.Y));
                float y = 2 * ((_orientation.X * _orientation.Y) + (_orientation.Z * _orientation.W));
                float z = 2 * ((_orientation.X * _orientation.Z) - (_orientation.Y * _orientation.W));
            
                return new Vector3(x, y, z);
            }
        }

        public float MinDistance
        {
            get
            {
                return _minDistance;
            }
            set
            {
                _minDistance = value;
                RecalculateProjection();
            }
        }

        /// <summary>
        /// Setting this does not rebuild Projection; the constructor sets it before RecalculateAll.
        /// </summary>
        public float MaxDistance
        {
            get
            {
                return _maxDistance;
            }
            private set
            {
                _maxDistance = value;
            }
        }

        static float GetCurrentAspectRatio()
        {
            return GameManager.Instance.Game.GraphicsDevice.Viewport.AspectRatio;
        }

        #region "Constructors"

        public Camera(Vector3 position, Vector3 target, float minDistance, float maxDistance)
        {
            ID = Guid.NewGuid();
            // Position comes first because the Direction setter builds its look-at matrix from it;
            // no handler is attached yet, so these raise no events.
            this.Position = position;
            this.Direction = target - position;

            // Written to the field because the MinDistance setter would build a projection while
            // MaxDistance is still zero, which XNA rejects; RecalculateAll builds both matrices
            // once every value is set.
            _minDistance = minDistance;
            this.MaxDistance = maxDistance;

            PositionChanged += new EventHandler<PositionChangedEventArgs>(Camera_Moved);
            DirectionChanged += new EventHandler<PositionChangedEventArgs>(Camera_Moved);
            this.RecalculateAll();
        }

        public Camera(Vector3 position, Vector3 target)
            : this(position, target, 0.1f, 3000.0f)
        {
        }

        #endregion

        #region "Update Logic"

        private void RecalculateView()
        {
            // Uses the derived Up so the view keeps any roll from RotateClockwise or Rotate.
            this.View = Matrix.CreateLookAt(Position, Position + Direction, Up);
        }

        private void RecalculateProjection()
        {
            this.Projection = Matrix.CreatePerspectiveFieldOfView(Angle, GetCurrentAspectRatio(), MinDistance, MaxDistance);
        }

        private void RecalculateAll()
        {
            this.RecalculateView();
            this.RecalculateProjection();
        }

        #endregion

        #region "EventHandlers"

        /// <summary>
        /// Handles both events; only View depends on position and orientation, so Projection is
        /// left alone.
        /// </summary>
        private void Camera_Moved(object sender, PositionChangedEventArgs e)
        {
            this.RecalculateView();
        }

        #endregion
    }
}
