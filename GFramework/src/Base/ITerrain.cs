using System.Linq;

namespace GFramework.Base
{
    /// <summary>
    /// Represents a terrain.
    /// </summary>
    public interface ITerrain
    {
        /// <summary>
        /// Gets the height at a location X units from the origin in the X direction
        /// and Y units from the origin in the Y direction.
        /// </summary>
        /// <param name="x">The X distance from the origin</param>
        /// <param name="y">The Y distance from the origin</param>
        /// <returns>The height at the specified point</returns>
        float GetHeight(float x, float y);
    }
}
