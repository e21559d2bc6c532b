using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace GFramework.Input
{
    #region Enumerations

    /// <summary>
    /// Represents an XNA <see cref="MouseState"/> button.
    /// </summary>
    [Flags]
    public enum MouseButtons
    {
        /// <summary>
        /// Represents no <see cref="MouseState"/> button.
        /// </summary>
        None = 0,
        /// <summary>
        /// Represents the left <see cref="MouseState"/> button.
        /// </summary>
        Left = 1,
        /// <summary>
        /// Represents the middle <see cref="MouseState"/> button.
        /// </summary>
        Middle = 2,
        /// <summary>
        /// Represents the right <see cref="MouseState"/> button.
        /// </summary>
        Right = 4
    }

    #endregion Enumerations
}
