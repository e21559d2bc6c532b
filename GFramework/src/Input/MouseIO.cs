/*
 * Polls the mouse once per Update call and compares the new state with the previous one. It turns
 * the differences into events for button presses and releases, wheel scrolls, movement, and
 * left-button drags that start, continue and end. Update also stores the position and the last
 * movement for code to read between calls, and Draw draws CurrentCursor at that position. The
 * first Update compares against a default MouseState at (0,0) with buttons released and wheel at
 * zero. So a first reading elsewhere reports a move, and a nonzero starting wheel value reports a
 * scroll.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GFramework.Input
{
    /// <summary>
    ///     Manages mouse input
    /// </summary>
    public class MouseIO
    {
        public event EventHandler<MouseButtonEventArgs> MouseButtonsPressed;
        public event EventHandler<MouseButtonEventArgs> MouseButtonsReleased;
        public event EventHandler<MouseScrolledEventArgs> MouseWheelScrolled;
        /// <summary>
        /// Drag events are all raised with the same AllMouseChanges, which carries only this
        /// MouseIO, so handlers read position and movement through it.
        /// </summary>
        public event EventHandler<AllMouseChanges> DragStarted;
        public event EventHandler<AllMouseChanges> DragEnded;
        public event EventHandler<AllMouseChanges> DragContinued;
        public event EventHandler<MouseMovedEventArgs> MouseMoved;
        /// <summary>
        ///     Gets or sets the texture2d who acts as cursor
        /// </summary>
        public Texture2D CurrentCursor { get; set; }

        #region Private members

        /// <summary>
        ///     Old state of mouse
        /// </summary>
        private MouseState _oldState;

        /// <summary>
        ///     Current state of mouse
        /// </summary>
        private MouseState _currentState;

        /// <summary>
        ///     flag used to check if mouse is dragged in a certain
        ///     state (not released)
        /// </summary>
        private bool _dragState = false;

        #endregion
        #region Public Properties

      

        /// <summary>
        ///     Gets the point position of the mouse
        /// </summary>
        public Point PointPosition { get; private set; }


        /// <summary>
        ///     Gets the Vector position of the mouse
        /// </summary>
        public Vector2 VectorPosition { get; private set; }

        /// <summary>
        ///     Gets or Sets whether the cursor is drawn
        /// </summary>
        public bool DrawMouse { get; set; } = true;

        /// <summary>
        /// Tint passed to SpriteBatch.Draw; white leaves the cursor texture's colors unchanged, and
        /// nothing here changes it.
        /// </summary>
        private Color _cursorColor = Color.White;

        /// <summary>
        ///     Gets the last move between observations
        /// </summary>
        public Vector2 LastMove { get; private set; } = new Vector2(0, 0);

        #endregion Public Properties

        public void Update()
        {
            // The previous state must be saved before reading the new one, or every comparison
            // below would see two equal states.
            _oldState = _currentState;
            _currentState = Mouse.GetState();

            // For example, old (100,50) and new (103,48) give a move of (3,-2).
            var moved = new Vector2(
                _currentState.X - _oldState.X,
                _currentState.Y - _oldState.Y);

            PointPosition = new Point(_currentState.X, _currentState.Y);
            VectorPosition = new Vector2(_currentState.X, _currentState.Y);

            bool mPressed = _oldState.MiddleButton == ButtonState.Released &&
                            _currentState.MiddleButton == ButtonState.Pressed;

            bool rPressed = _oldState.RightButton == ButtonState.Released &&
                            _currentState.RightButton == ButtonState.Pressed;

            bool lPressed = _oldState.LeftButton == ButtonState.Released &&
                            _currentState.LeftButton == ButtonState.Pressed;

            bool mReleased = _oldState.MiddleButton == ButtonState.Pressed &&
                             _currentState.MiddleButton == ButtonState.Released;

            bool rReleased = _oldState.RightButton == ButtonState.Pressed &&
                             _currentState.RightButton == ButtonState.Released;

            bool lReleased = _oldState.LeftButton == ButtonState.Pressed &&
                             _currentState.LeftButton == ButtonState.Released;

            // ScrollWheelValue is cumulative, so the scroll amount is the difference between two
            // readings, e.g. 240 - 120 = 120.
            int delta = _currentState.ScrollWheelValue - _oldState.ScrollWheelValue;

            bool scrolled = delta != 0;

            bool moveChanged = moved != Vector2.Zero;

            // Here a drag means the left button was held down on two consecutive updates, whether
            // or not the mouse moved.
            bool leftStillClicked = _oldState.LeftButton == ButtonState.Pressed &&
                                    _currentState.LeftButton == ButtonState.Pressed;

            // LastMove keeps the last nonzero movement; it is not reset to zero while the mouse
            // stays still.
            if (moveChanged)
                LastMove = moved;


            var ev = new AllMouseChanges(this);

            RaiseDragEvents(leftStillClicked, ev);
            // RaiseDragEvents must run before this assignment, because it reads _dragState as the
            // previous update's value.
            _dragState = leftStillClicked;
            // Within one update the events fire in this order: drag, release, press, scroll, move.
            RaiseReleased(mReleased, rReleased, lReleased);
            RaisePressed(mPressed, rPressed, lPressed);
            if (scrolled)
                RaiseScrolled(delta);
            RaiseMouseMoved(moved, moveChanged);
        }

        /// <summary>
        /// With the previous value in _dragState, a newly held button starts a drag, losing it ends
        /// the drag, and holding it continues the drag. DragStarted comes on the update after the
        /// press, and DragEnded comes on the update of the release, before MouseButtonsReleased.
        /// </summary>
        private void RaiseDragEvents(bool dragged, AllMouseChanges args)
        {
            if (dragged && !_dragState)
                DragStarted?.Invoke(this, args);
            if (_dragState && !dragged)
                DragEnded?.Invoke(this, args);
            if (_dragState && dragged)
                DragContinued?.Invoke(this, args);
        }

        private void RaiseMouseMoved(Vector2 move, bool moved)
        {
            if (moved)
            {
                // The previous point comes from _oldState, so the event spans exactly one update.
                var ev = new MouseMovedEventArgs(
                    new Point(_oldState.X, _oldState.Y), 
                    PointPosition,
                    move,
                    this);
                MouseMoved?.Invoke(this, ev);
            }
        }

        private void RaiseScrolled(int delta)
        {
            // The event data is built only when a handler is attached.
            if (MouseWheelScrolled != null)
            {
                var ev = new MouseScrolledEventArgs(delta, this);
                MouseWheelScrolled?.Invoke(this, ev);
            }
        }

        private void RaiseReleased(bool mReleased, bool rReleased, bool lReleased)
        {
            if (mReleased || rReleased || lReleased)
            {
                if (MouseButtonsReleased != null)
                {
                    // Buttons that change together are reported in one event, e.g. left and right
                    // released together give Left | Right.
                    var buttons = MouseButtons.None;
                    if (lReleased) buttons |= MouseButtons.Left;
                    if (mReleased) buttons |= MouseButtons.Middle;
                    if (rReleased) buttons |= MouseButtons.Right;
                    var ev = new MouseButtonEventArgs(buttons, this);
                    MouseButtonsReleased?.Invoke(this, ev);
                }
            }
        }

        private void RaisePressed(bool mPressed, bool rPressed, bool lPressed)
        {
            if (mPressed || rPressed || lPressed)
            {
                if (MouseButtonsPressed != null)
                {
                    var buttons = MouseButtons.None;
                    if (lPressed) buttons |= MouseButtons.Left;
                    if (mPressed) buttons |= MouseButtons.Middle;
                    if (rPressed) buttons |= MouseButtons.Right;
                    var ev = new MouseButtonEventArgs(buttons, this);
                    MouseButtonsPressed?.Invoke(this, ev);
                }
            }
        }

        /// <summary>
        /// Must be called between Begin and End on sBatch; the texture's top-left corner is placed
        /// at the mouse position.
        /// </summary>
        public void Draw(SpriteBatch sBatch)
        {
            if (DrawMouse)
                sBatch.Draw(CurrentCursor, VectorPosition, _cursorColor);
        }
    }
}
