using Microsoft.Xna.Framework;

namespace GFramework.Base
{
    /// <summary>
    /// Represents an object that manages a game in the game loop.
    /// </summary>
    public interface IGameManager
    {
        /// <summary>
        /// Gets the XNA <see cref="Game"/> instance used by the manager.
        /// </summary>
        Game Game { get; }
    }
}
