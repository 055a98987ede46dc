using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    public static class Extensions
    {
        /// <summary>
        /// Converts an anchor point to a top-left draw position. For example, BottomRight at (100,
        /// 100) with size (20, 10) gives (80, 90).
        /// </summary>
        public static Vector2 GetPosition(this Vector2 position, Orientation orientation, Vector2 size)
        {
            switch (orientation)
            {
                case Orientation.BottomLeft:
                    return new Vector2(position.X, position.Y - size.Y);
                case Orientation.BottomCenter:
                    return new Vector2(position.X - size.X / 2, position.Y - size.Y);
                case Orientation.BottomRight:
                    return new Vector2(position.X - size.X, position.Y - size.Y);
                case Orientation.MiddleLeft:
                    return new Vector2(position.X, position.Y - size.Y / 2);
                case Orientation.MiddleCenter:
                    return new Vector2(position.X - size.X / 2, position.Y - size.Y / 2);
                case Orientation.MiddleRight:
                    return new Vector2(position.X - size.X, position.Y - size.Y / 2);
                case Orientation.TopLeft:
                    return position;
                case Orientation.TopCenter:
                    return new Vector2(position.X - size.X / 2, position.Y);
                case Orientation.TopRight:
                    return new Vector2(position.X - size.X, position.Y);
                default:
                    // An orientation not listed here gives the origin, not the input position.
                    return Vector2.Zero;
            }
        }

        /// <summary>
        /// Sepertates a string into a number of lines by a length
        /// </summary>
        /// <returns>A string where every x characters for the width of the box a newline has been inserted</returns>
        public static string SeperateIntoLines(this string text, SpriteFont font, int width)
        {
            string[] words = text.Split(' ');
            StringBuilder sb = new StringBuilder();
            StringBuilder line = new StringBuilder();

            for (int i = 0; i < words.Length; i++)
            {
                // A word that overflows starts a new line, even a single word wider than the box;
                // the first word never does, so the result never begins with a blank line.
                if (line.Length > 0 && font.MeasureString(line.ToString() + words[i]).X > width)
                {
                    sb.AppendLine(line.ToString());
                    line.Remove(0, line.Length);
                    // Every word keeps a trailing space, so each line and the final result end
                    // with one.
                    line.Append(words[i] + " ");
                }
                else
                {
                    line.Append(words[i] + " ");
                }
            }
            // The last line is appended without a newline.
            sb.Append(line.ToString());
            return sb.ToString();
        }

        public static Vector2 Location(this Rectangle rect)
        {
            return new Vector2(rect.X, rect.Y);
        }

        public static bool Contains<T>(this T[] array, T value)
        {
            foreach (T item in array)
                if (item.Equals(value))
                    return true;
            return false;
        }

        public static Vector2 Center(this Texture2D texture)
        {
            // Integer division, so odd sizes round down; a 5x3 texture gives (2, 1).
            return new Vector2(texture.Width / 2, texture.Height / 2);
        }
    }
}
