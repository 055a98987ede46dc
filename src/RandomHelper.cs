using System;
using Microsoft.Xna.Framework;

namespace Cubicle
{
    /// <summary>
    /// Helper object for quick randoms access.
    /// </summary>
    public static class RandomHelper
    {
        /// <summary>
        /// Shared generator; creating Random per call could repeat values when seeded close
        /// together.
        /// </summary>
        private static Random random;

        /// <summary>
        /// Initialize() is required and is called from our game class so
        /// if we use this anywhere else, make sure we have a Random object.
        /// </summary>
        public static void Initialize()
        {
            // Required before any other member, or they throw on the null field.
            random = new Random();

        }//end Initialize

        /// <summary>
        /// Gets a whole number between min and max.
        /// </summary>
        public static int Range(int min, int max)
        {
            // max is exclusive, so Range(1, 6) returns 1 to 5; min equal to max returns min.
            return random.Next(min, max);

        }//end Range()

        /// <summary>
        /// Gets a whole number between 0 and max.
        /// </summary>
        public static int Max(int max)
        {
            // Returns 0 to max - 1; a negative max throws.
            return random.Next(max);

        }//end Max()

        /// <summary>
        /// Gets a decimal between 0 and 1
        /// </summary>
        public static float Next()
        {
            // Result is in [0, 1), never exactly 1.
            return (float)random.NextDouble();

        }//end Next()
    }
}
