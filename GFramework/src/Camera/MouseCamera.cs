/*
 * Turns shared input events into camera motion. Both constructors call SetupEvents, which
 * subscribes handlers to the GameManager singleton's mouse and keyboard managers, so
 * GameManager.Instance must exist before a MouseCamera is built. A right-button press and release
 * toggle the moving flag, and mouse motion rotates the camera only while that flag is set. Arrow
 * keys move the camera through the base class's strafe and move methods, and the wheel moves it
 * forward or back.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using GFramework.Base;

namespace GFramework.Camera
{
    /// <summary>
    /// Camera driven by input: right mouse drag turns it, arrow keys and the wheel move it.
    /// </summary>
    public class MouseCamera : Camera
    {
        /// <summary>
        /// Units per repeated key event; KeyPressed fires at most every 100 ms, so a held arrow
        /// moves about 250 units a second.
        /// </summary>
        private const float MOVE_STEP = 25.0f;
        /// <summary>
        /// Set by a right-button press and cleared by its release; mouse-look in MouseMoved runs
        /// only while it is true.
        /// </summary>
        private bool moving;

        public MouseCamera(Vector3 position, Vector3 target, float minDistance, float maxDistance) 
            : base(position, target, minDistance, maxDistance)
        {
            this.SetupEvents();
        }

        #region "Setup"

        private void SetupEvents()
        {
            GameManager.Instance.MouseManager.MouseMoved += MouseManager_MouseMoved;
            GameManager.Instance.MouseManager.MouseButtonsPressed += MouseManager_MouseButtonsPressed;
            GameManager.Instance.MouseManager.MouseButtonsReleased += MouseManager_MouseButtonsReleased;
            GameManager.Instance.MouseManager.MouseWheelScrolled += MouseManager_MouseWheelScrolled;
            GameManager.Instance.Keyboard.KeyPressed += Keyboard_KeyPressed;
            GameManager.Instance.Keyboard.KeysDown += Keyboard_KeysDown;
        }

        /// <summary>
        /// KeyPressed repeats for keys held across polls, which gives the steady movement of a held
        /// arrow.
        /// </summary>
        void Keyboard_KeyPressed(object sender, Input.KeyboardCharEventArgs e)
        {
            if (e.Keys.Contains(Keys.Right))
                this.StrafeRight(MOVE_STEP);

            // A negative distance to StrafeRight moves left, the same as StrafeLeft.
            if (e.Keys.Contains(Keys.Left))
                this.StrafeRight(-MOVE_STEP);

            if (e.Keys.Contains(Keys.Up))
                this.MoveForward(MOVE_STEP);

            if (e.Keys.Contains(Keys.Down))
                this.MoveBackward(MOVE_STEP);
        }

        /// <summary>
        /// KeysDown fires once, on the poll a key first goes down, so each press adds a 0.25-unit
        /// nudge before repetition starts.
        /// </summary>
        void Keyboard_KeysDown(object sender, Input.KeyboarKeyEventArgs e)
        {
            if (e.Keys.Contains(Keys.Right))
                this.StrafeRight(0.25f);

            if (e.Keys.Contains(Keys.Left))
                this.StrafeRight(-0.25f);

            if (e.Keys.Contains(Keys.Up))
                this.MoveForward(0.25f);

            if (e.Keys.Contains(Keys.Down))
                this.MoveBackward(0.25f);
        }

        #endregion 

        #region "MouseEvents"

        void MouseManager_MouseWheelScrolled(object sender, Input.MouseScrolledEventArgs e)
        {
            // Integer division if Delta is an int: one wheel notch of 120 moves 2 units and deltas
            // under 50 move nothing.
            this.MoveForward(e.Delta/50);
        }

        private void MouseManager_MouseButtonsReleased(object sender, Input.MouseButtonEventArgs e)
        {
            // Tested as a flag, so a release naming several buttons still ends mouse-look when
            // Right is among them.
            if ((e.Buttons & Input.MouseButtons.Right) == Input.MouseButtons.Right)
                moving = false;
        }

        private void MouseManager_MouseButtonsPressed(object sender, Input.MouseButtonEventArgs e)
        {
            if ((e.Buttons & Input.MouseButtons.Right) == Input.MouseButtons.Right)
                moving = true;
        }

        private void MouseManager_MouseMoved(object sender, Input.MouseMovedEventArgs e)
        {
            // Vertical motion becomes pitch and horizontal motion becomes yaw, at one radian per
            // 360 pixels: a 90-pixel sideways drag turns 0.25 radians.
            if (moving)
                this.Rotate(e.MovedDelta.Y/360f, e.MovedDelta.X/360f, 0);
        }

        #endregion

        #region "Constructors"

        public MouseCamera(Vector3 position, Vector3 target)
            : base(position, target)
        {
            this.SetupEvents();
        }

        #endregion
    }
}
