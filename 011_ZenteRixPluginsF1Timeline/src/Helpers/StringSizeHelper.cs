/*
 * Measures the pixel width of a trimmed string by laying out an unparented WPF TextBlock,
 * optionally bold, with display text formatting and layout rounding.
 */
namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal static class StringSizeHelper
    {
        internal static int CalculateStringWidth(string stringValue, bool isBold)
        {
            var textBlock = new TextBlock
            {
                UseLayoutRounding = true
            };

            TextOptions.SetTextFormattingMode(textBlock, TextFormattingMode.Display);

            if (isBold)
            {
                textBlock.FontWeight = FontWeights.Bold;
            }

            textBlock.Text = stringValue.Trim();

            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Arrange fills in ActualWidth, and the infinite size keeps the text on one line. The
            // width is rounded half away from zero, so 42.5 becomes 43.
            textBlock.Arrange(new Rect(textBlock.DesiredSize));

            return (int)Math.Round(textBlock.ActualWidth, 0, MidpointRounding.AwayFromZero);
        }
    }
}
