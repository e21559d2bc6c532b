using Microsoft.Xna.Framework.Input;

namespace GFramework.Input
{
    /// <summary>
    /// Contains action names.
    /// </summary>
    public static class ActionNames
    {
        /// <summary>
        /// Represents the name for the player to move forward.
        /// </summary>
        public const string FORWARD = "FORWARD";
        /// <summary>
        /// Represents the name for the player to move backward.
        /// </summary>
        public const string BACKWARD = "BACKWARD";
        /// <summary>
        /// Represents the name for the player to move right.
        /// </summary>
        public const string STRAFERIGHT = "STRAFERIGHT";
        /// <summary>
        /// Represents the name for the player to move left.
        /// </summary>
        public const string STRAFELEFT = "STRAFELEFT";
        /// <summary>
        /// Represents the name for the player to close the application.
        /// </summary>
        public const string EXIT1 = "EXIT1";
        /// <summary>
        /// Represents the name for the player to close the application.
        /// </summary>
        public const string EXIT2 = "EXIT2";
        /// <summary>
        /// Represents the name for the player to close the application.
        /// </summary>
        public const string EXIT3 = "EXIT3";
    }
}
