/*
 * Reduces a width and height to lowest terms by Euclid's greatest common divisor, so 1920 by 1080
 * gives 16:9, and scales one side from the other with integer arithmetic.
 */
using System;

namespace Nordaria.Core.Common {
    public class Ratio {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public int OriginalWidth { get; private set; }
        public int OriginalHeight { get; private set; }

        public Ratio(int width, int height) {
            OriginalWidth = width;
            OriginalHeight = height;

            int gcd = GreatestCommonDivisor(width, height);

            Width = width / gcd;
            Height = height / gcd;
        }

        /// <summary>
        /// Integer division truncates: at 16:9, GetHeight(100) is 1600 / 9, which is 177.
        /// </summary>
        public int GetHeight(int width) {
            return width * Height / Width;
        }

        public int GetWidth(int height) {
            return height * Width / Height;
        }

        private int GreatestCommonDivisor(int a, int b) {
            return (b == 0) ? Math.Abs(a) : GreatestCommonDivisor(b, a % b);
        }

        public override string ToString() {
            return $"{Width}:{Height}";
        }
    }
}
