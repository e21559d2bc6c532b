using System;

namespace GFramework.Environment
{
    /// <summary>
    /// Contains values of common units such as meters, and time.
    /// </summary>
    internal static class Units
    {
        #region Distances

        /// <summary>
        /// The amount of units in a meter (One in this context).
        /// </summary>
        public const float UnitsInMeter = 1.0f;
        /// <summary>
        /// The amount of units in a "height map" unit.
        /// </summary>
        public const float HeightMapUnit = 5.0f;

        #endregion Distances
    }
}
