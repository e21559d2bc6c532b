/*
 * Loads four sprite fonts from the Fonts content folder through the content manager of
 * GameManager's game and exposes them as static properties. They stay null until LoadContent runs,
 * which needs GameManager.Instance.Game to be set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GFramework.Base
{
    public class Fonts
    {
        public static SpriteFont Arial { get; private set; }
        public static SpriteFont Verdana { get; private set; }
        public static SpriteFont Tahoma { get; private set; }
        public static SpriteFont TimesNewRoman { get; private set; }

        public static void LoadContent()
        {
            var Content = GameManager.Instance.Game.Content;

            Arial = Content.Load<SpriteFont>(@"Fonts\Arial");
            Verdana = Content.Load<SpriteFont>(@"Fonts\Verdana");
            Tahoma = Content.Load<SpriteFont>(@"Fonts\Tahoma");
            TimesNewRoman = Content.Load<SpriteFont>(@"Fonts\Times New Roman");
        }
    }
}
