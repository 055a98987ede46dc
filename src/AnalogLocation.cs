/*
 * Names the directions an analog stick can point; the values are distinct powers of two, so they
 * can be combined bitwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cubicle
{
    public enum AnalogLocation
    {
        /// <summary>
        /// Zero means no direction, so no flag bit is set.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8
    }
}
