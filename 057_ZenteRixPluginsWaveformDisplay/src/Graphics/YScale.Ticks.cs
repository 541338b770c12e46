using System;
using System.Collections.Generic;
using System.Globalization;
using ZenteRix.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Platform.Data;
using IParameter = ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces.IParameter;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed partial class YScale
    {
        private static readonly CStyleStringFormatConverter FormatConverter = new CStyleStringFormatConverter();

        /// <summary>
        /// Places the ticks on whole multiples of the step from the display minimum up to the display maximum, keeps
        /// those whose pixel row lies in the allowed extent and labels each in the parameter's format. False when no
        /// tick is left.
        /// </summary>
        private bool CalculateTicksYPositionAndLabelString(IParameter parameter, int tickCount, double step, GraphicsInterval allowedVerticalExtent,
            ref int minTickY, ref int maxTickY)
        {
            var tickYs = new List<int>(tickCount);
            var tickLabels = new List<string>(tickCount);
            double firstValue = Math.Ceiling(displayMinimum / step) * step;
            double tolerance = step / 1000;

            for (int ii = 0; ii < tickCount; ii++)
            {
                double value = firstValue + (ii * step);
                if (value > displayMaximum + tolerance)
                {
                    break;
                }

                // A value within rounding of zero is shown as zero, not as -0 or 1E-17.
                if (ExtendedMath.Is(value, 0d))
                {
                    value = 0d;
                }

                int y = parameter.CalculateDisplayVerticalPixelIndex(value);
                if (!allowedVerticalExtent.Contains(y))
                {
                    continue;
                }

                tickYs.Add(y);
                tickLabels.Add(FormatLabel(value));
                minTickY = Math.Min(minTickY, y);
                maxTickY = Math.Max(maxTickY, y);
            }

            TickYs = tickYs.ToArray();
            labels = tickLabels.ToArray();
            return TickYs.Length > 0;
        }

        private string FormatLabel(double value)
        {
            if (FormatConverter.TryConvert(formatString, out IDataValueConversion conversion))
            {
                object argument = conversion.Transform.TransformInputType == TransformInputType.Integer ? (object)(long)Math.Round(value) : value;
                return string.Format(CultureInfo.CurrentCulture, conversion.Format, argument).Trim();
            }

            return string.IsNullOrEmpty(formatString) ? value.ToString(CultureInfo.CurrentCulture) : value.ToString(formatString, CultureInfo.CurrentCulture);
        }
    }
}
