/*
 * Draws the HUD as a game component: the mouse cursor and an FPS counter that also shows a
 * triangle count. Initialize creates the counter and publishes this instance through the static UI
 * property so other code can push the triangle count. LoadContent creates the sprite batch and
 * hands the cursor texture to the mouse manager, which draws it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GFramework.Base;

namespace GFramework.UI
{
    /// <summary>
    /// User Interface (HUD.)
    /// </summary>
    public class UserInterface : DrawableGameComponent
    {
        SpriteBatch _sb;
        Texture2D _cursorTex;
        FPSCounter _counter;
        
        public UserInterface(Game game):
            base(game)
        {
            UpdateOrder = 0;
            // DrawOrder 3 places the HUD after components with a lower draw order, so it appears
            // on top of them.
            DrawOrder = 3;

        }

        protected override void  LoadContent()
        {

            _sb = new SpriteBatch(Game.GraphicsDevice);
            _cursorTex = Game.Content.Load<Texture2D>("UIElements\\cursor");
            Fonts.LoadContent();
            GameManager.Instance.MouseManager.CurrentCursor = _cursorTex;
        }
        public static UserInterface UI
        {
            get; private set;
        }

        public override void Initialize()
        {
            _counter = new FPSCounter();
            base.Initialize();
            // UI is set only after base.Initialize, which also runs LoadContent, so setting
            // TrianglesCount before this component initialises hits a null UI.
            UI = this;
        }

        public int TrianglesCount
        {
            set
            {
                // Write-only; the value is passed straight to the counter for display.
                _counter.TrianglesCount = value;
                
            }
        }

       

        public override void Draw(GameTime gameTime)
        {
            _sb.Begin();
            // Cursor and counter share one Begin and End pair, with the counter drawn after the
            // cursor.
            GameManager.Instance.MouseManager.Draw(_sb);
            _counter.Draw(gameTime, _sb);
            _sb.End();
        }
    }
}
