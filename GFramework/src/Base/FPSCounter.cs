/*
 * Counts how many times Draw runs within each second of accumulated game time and shows that count
 * as frames per second, with an optional triangle count on a second line. Each text is drawn in
 * black, then again in white one pixel down and right.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GFramework.Base
{
    public class FPSCounter
    {
        private SpriteFont _font;
        private SpriteBatch _batch;
        private TimeSpan _lastTime = new TimeSpan();

        private int _counter = 0;
        /// <summary>
        /// Value shown until the first full second has been counted.
        /// </summary>
        private int _fps = 25;

        private Vector2 _position = new Vector2(10, 10);

        public int? TrianglesCount { private get; set; } = null;

        public void LoadContent()
        {
            _font = GameManager.Instance.Game.Content.Load<SpriteFont>(@"Fonts\Times New Roman");
        }


        public void Draw(GameTime time, SpriteBatch batch)
        {
            _lastTime += time.ElapsedGameTime;
            // For example, at 60 calls per second the value passes 1 second on the 60th call, so
            // _fps becomes 59 and the window restarts.
            if (_lastTime.TotalSeconds >= 1)
            {
                _fps = _counter;
                _lastTime = new TimeSpan();
                _counter = 0;
            }

            // The increment comes after the reset, so the call that closes a window counts as the
            // first of the next one.
            _counter++;

            batch.DrawString(Fonts.TimesNewRoman, $"{_fps} FPS", _position, Color.Black);
            batch.DrawString(Fonts.TimesNewRoman, $"{_fps} FPS", _position + Vector2.One, Color.White);
            // The triangle line is drawn 20 pixels below the FPS text, and only while a count has
            // been set.
            if (TrianglesCount != null)
            {
                var tris = $" Triangles: {TrianglesCount}";
                batch.DrawString(Fonts.TimesNewRoman, tris, _position + new Vector2(0, 20), Color.Black);
                batch.DrawString(Fonts.TimesNewRoman, tris, _position + Vector2.One + new Vector2(0, 20), Color.White);
            }
        }
    }
}
