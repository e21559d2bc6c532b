using Microsoft.Xna.Framework;
using GFramework.Input;
using GFramework.Camera;

namespace GFramework.Base
{
    /// <summary>
    /// Represents a class that manages a game.
    /// </summary>
    public class GameManager : GameComponent, IGameManager
    {
        private MouseIO _mouse;
        private Keyboard _keyboard;
        private ActionKeyMapper _actions;
        private CameraManager _camManager;

        /// <summary>
        /// Gets the <see cref="Input.MouseIO"/> used by the game
        /// </summary>
        public MouseIO MouseManager { get { return _mouse; } }
        /// <summary>
        /// Gets the <see cref="Input.Keyboard"/> used by the game
        /// </summary>
        public Keyboard Keyboard { get { return _keyboard; } }
        /// <summary>
        /// Gets the <see cref="Input.ActionKeyMapper"/> used by the game
        /// </summary>
        public ActionKeyMapper ActionMapper { get { return _actions; } }
        /// <summary>
        /// Gets the <see cref="Camera.CameraManager"/> used by the game
        /// </summary>
        public CameraManager CameraManager { get { return _camManager; } }

        /// <summary>
        /// Initializes the a new instnace of the <see cref="GameManager"/> class.
        /// </summary>
        /// <param name="game">The <see cref="Game"/> to use</param>
        public GameManager(Game game)
            : base(game)
        {
            // The four input and camera objects are created before any other member runs, so the
            // properties above are never null once the constructor returns.
            _mouse = new MouseIO();
            _keyboard = new Keyboard();
            _actions = new ActionKeyMapper();
            _camManager = new CameraManager();

            // Default actions are added here, before Initialize, so that _actions.Initialize sees
            // a populated action set.
            _actions.AddDefaultActions();
        }

        /// <summary>
        /// Initializes the game
        /// </summary>
        public override void Initialize()
        {
            // Actions are initialized before base.Initialize so they are ready before the
            // component starts receiving updates.
            _actions.Initialize();

            base.Initialize();
        }

        /// <summary>
        /// Initiates the gamemanagement for the specified <see cref="Game"/> instnace.
        /// If this method is not called, the game manager can't function properly.
        /// </summary>
        /// <param name="game"></param>
        public static void InitializeGamemanagement(Game game)
        {
            // Each call replaces the shared Instance, so code holding the earlier manager keeps
            // using the old one.
            Instance = new GameManager(game);
        }
        /// <summary>
        /// Gets the game manager instance
        /// </summary>
        public static GameManager Instance { get; private set; }

        /// <summary>
        /// Allows the game manager to update itself and other objects
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object representation
        /// of the current game's snapshot in time</param>
        public override void Update(GameTime gameTime)
        {
            // Mouse and keyboard are refreshed before base.Update so anything updated afterwards
            // in the same frame reads this frame's input.
            _mouse.Update();
            _keyboard.Update(gameTime);

            base.Update(gameTime);
        }

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="Game"/> instance used by the manager.
        /// </summary>
        Game IGameManager.Game
        {
            // Explicit implementation that exposes the inherited component Game through the
            // interface.
            get { return Game; }
        }

        #endregion Public Properties
    }
}
