/*
 * Maps keys to lowercase Cyrillic letters by their place on the standard Russian keyboard layout,
 * so Q gives й. Keyboard.KeyToChar consults it only when the UI culture's language is Russian,
 * before its shifted-symbol rules, so the bracket, semicolon, quote, comma and period keys yield
 * these letters instead. Shift has no effect on these entries.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace GFramework.Input.Languages
{
    static class RuKeyHelper
    {
        public static Dictionary<Keys, char> Mapping = new Dictionary<Keys, char>
        {
            { Keys.Q, 'й' },
            { Keys.W, 'ц' },
            { Keys.E, 'у' },
            { Keys.R, 'к' },
            { Keys.T, 'е' },
            { Keys.Y, 'н' },
            { Keys.U, 'г' },
            { Keys.I, 'ш' },
            { Keys.O, 'щ' },
            { Keys.P, 'з' },
            { Keys.OemOpenBrackets,  'х' },
            { Keys.OemCloseBrackets, 'ъ' },
            { Keys.A, 'ф' },
            { Keys.S, 'ы' },
            { Keys.D, 'в' },
            { Keys.F, 'а' },
            { Keys.G, 'п' },
            { Keys.H, 'р' },
            { Keys.J, 'о' },
            { Keys.K, 'л' },
            { Keys.L, 'д' },
            { Keys.OemSemicolon, 'ж' },
            { Keys.OemQuotes,    'э' },
            { Keys.Z, 'я' },
            { Keys.X, 'ч' },
            { Keys.C, 'с' },
            { Keys.V, 'м' },
            { Keys.B, 'и' },
            { Keys.N, 'т' },
            { Keys.M, 'ь' },
            { Keys.OemComma,  'б' },
            { Keys.OemPeriod, 'ю' }
        };
    }
}
