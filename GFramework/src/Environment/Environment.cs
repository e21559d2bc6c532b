/*
 * A drawable component that loads a heightmap texture, builds a Terrain from it, updates it each
 * frame and draws it with the camera manager's current camera. Draw sets its own depth, blend and
 * rasterizer states and clears the screen first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GFramework.Environment
{
    public class Environment : DrawableGameComponent
    {
        private RenderTarget2D _environmentRenderT;
        private Terrain _terrain;
        private Texture2D _terrainTexture;

        public Environment(Game game)
            : base(game)
        {
            this.DrawOrder = 1;
        }

        protected override void LoadContent()
        {
            _terrainTexture = this.Game.Content.Load<Texture2D>("heightmap");

            _terrain = new Terrain(_terrainTexture);
        }

        public override void Update(GameTime gameTime)
        {
            _terrain.Update(gameTime);
        }

        private void ResetRenderStates()
        {
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            GraphicsDevice.BlendState = BlendState.Opaque;

            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        public override void Draw(GameTime gameTime)
        {
            // The caller's rasterizer state is put back at the end; depth-stencil and blend states
            // stay as ResetRenderStates left them.
            RasterizerState previousRasterizerState = GraphicsDevice.RasterizerState;

            ResetRenderStates();

            GraphicsDevice.Clear(Color.CornflowerBlue);

            _terrain.Draw(gameTime, Base.GameManager.Instance.CameraManager.Current);

            GraphicsDevice.RasterizerState = previousRasterizerState;
        }
    }
}
