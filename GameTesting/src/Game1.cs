using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GFramework.UI;
using GFramework.Base;
using GFramework.Input;

namespace GameTesting
{
    /// <summary>
    /// Ceci est la classe principale de votre jeu
    /// </summary>
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        Model model;
        Effect effect;

        GFramework.Environment.Environment _environment;

        Point lastPosition;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.GraphicsProfile = GraphicsProfile.HiDef;
        }
        
        /// <summary>
        /// Permet au jeu d'effectuer l'initialisation nécessaire avant de commencer à s'exécuter.
        /// Il est donc ici possible de vérifier les services nécessaires et de charger les
        /// ressources non graphiques.  Appelez base.Initialize() pour faire défiler les composants.
        /// </summary>
        protected override void Initialize()
        {
            UserInterface userInterface = new UserInterface(this);
            // The manager must be set up before Instance is read on the next line and by the
            // handlers hooked up below.
            GameManager.InitializeGamemanagement(this);
            Components.Add(GameManager.Instance);

            _environment = new GFramework.Environment.Environment(this);
            Components.Add(_environment);

            // The interface is added to Components after the manager and the environment, so
            // within the same update and draw order it comes last.
            Components.Add(userInterface);

            base.Initialize();
            // Runs after base.Initialize() so the components added above have been initialized
            // before a camera is added to the manager; the second vector differs from the first by
            // 200 on Y and the first carries a 0.001 Z offset.
            GameManager.Instance.CameraManager.AddMouseCamera(new Vector3(0, 500, 0.001f), new Vector3(0, 300, 0));

            GameManager.Instance.MouseManager.MouseButtonsPressed += new EventHandler<MouseButtonEventArgs>(MouseManager_MouseButtonsPressed);
            GameManager.Instance.MouseManager.MouseButtonsReleased += new EventHandler<MouseButtonEventArgs>(MouseManager_MouseButtonsReleased);

            GameManager.Instance.ActionMapper.ActionFired += new EventHandler<ActionEventArgs>(ActionMapper_ActionFired);
        }

        /// <summary>
        /// React from exit events.
        /// </summary>
        /// <param name="sender">mapper</param>
        /// <param name="e">action arguments</param>
        void ActionMapper_ActionFired(object sender, ActionEventArgs e)
        {
            switch (e.ActionName)
            {
                case ActionNames.EXIT1:
                case ActionNames.EXIT2:
                // The three action names share one exit path; any other action name is ignored.
                case ActionNames.EXIT3: this.Exit(); break;
            }
        }

        /// <summary>
        /// Reacts on the release of the mouse's buttons.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        void MouseManager_MouseButtonsReleased(object sender, MouseButtonEventArgs e)
        {
            // Flags test: the handler reacts whenever the middle bit is set, even if other buttons
            // change in the same event.
            if ((e.Buttons & MouseButtons.Middle) == MouseButtons.Middle)
            {
                // Puts the pointer back where it was when the middle button was pressed;
                // lastPosition holds (0, 0) if no press was seen first.
                Mouse.SetPosition(lastPosition.X, lastPosition.Y);
                GameManager.Instance.MouseManager.DrawMouse = true;
            }
        }

        /// <summary>
        /// Reacts on pressed middle mouse button.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">mouse buttons arguments.</param>
        void MouseManager_MouseButtonsPressed(object sender, MouseButtonEventArgs e)
        {
            if ((e.Buttons & MouseButtons.Middle) == MouseButtons.Middle)
            {
                GameManager.Instance.MouseManager.DrawMouse = false;
                // Stores the pointer's spot at the moment the middle button goes down, so the
                // release handler can put it back after the hidden pointer has been moved.
                lastPosition = GameManager.Instance.MouseManager.PointPosition;
            }
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            model = Content.Load<Model>("sphere");
            effect = Content.Load<Effect>("SampleShader");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();
            // Calls base.Update so the added components, including the input managers that raise
            // the events above, keep updating.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
