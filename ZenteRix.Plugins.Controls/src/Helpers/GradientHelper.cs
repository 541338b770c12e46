using System.Drawing;

namespace ZenteRix.Plugins.Controls.Helpers
{
    /// <summary>
    /// Colour gradients for shading cells by value.
    /// </summary>
    public static class GradientHelper
    {
        /// <summary>
        /// <paramref name="steps"/> colours running evenly from <paramref name="from"/> (the first) to <paramref name="to"/>
        /// (the last).
        /// </summary>
        public static Color[] GenerateGradients(Color from, Color to, int steps)
        {
            var gradient = new Color[steps];
            for (var i = 0; i < steps; i++)
            {
                var fraction = steps > 1 ? (double)i / (steps - 1) : 0;
                gradient[i] = Color.FromArgb(
                    Interpolate(from.A, to.A, fraction),
                    Interpolate(from.R, to.R, fraction),
                    Interpolate(from.G, to.G, fraction),
                    Interpolate(from.B, to.B, fraction));
            }

            return gradient;
        }

        private static int Interpolate(byte from, byte to, double fraction)
        {
            return (int)System.Math.Round(from + ((to - from) * fraction));
        }
    }
}
