using System;
using System.Windows;

namespace ZenteRix.Plugins.Controls
{
    public static class ThicknessExtensions
    {
        /// <summary>
        /// The thickness with negative sides set to 0.
        /// </summary>
        public static Thickness ValidatePositiveOnlyThickness(this Thickness thickness)
        {
            return new Thickness(Math.Max(0, thickness.Left), Math.Max(0, thickness.Top), Math.Max(0, thickness.Right), Math.Max(0, thickness.Bottom));
        }
    }
}
