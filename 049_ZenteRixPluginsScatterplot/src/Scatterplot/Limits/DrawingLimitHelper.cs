/*
 * Builds the warning or critical limit lines for one parameter as segments ready to draw. Vertical
 * lines use the X zoom and the border's Left and Right bounds, and horizontal lines use the Y zoom
 * and the Bottom and Top bounds. The parameter's display range is first narrowed to the current
 * zoom. Each limit value is then normalized against that range and the matching border bounds,
 * converted to pixels, and stretched across the border's actual extent. A minimum or maximum line
 * is produced only when the unzoomed display range reaches that limit.
 */
using ZenteRix.Api.Core;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Limits;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Limits
{
    internal static class DrawingLimitHelper
    {
        public static DrawingLimit[] GetHorizontalDrawingLimits(IGraphicsConversions conversions,
                                                                IParameterController parameterController,
                                                                IZoomController zoomController,
                                                                IDisplayBorder displayBorder, LimitType limitType, AtlasColor color)
        {
            // Horizontal lines mark Y values, so the zoom is read with AxisOrientation.Vertical
            // (the Y axis). The normalization below passes Horizontal, which picks the Bottom and
            // Top border bounds.
            var displayLimits = CalculateZoomedDisplayLimits(zoomController, parameterController,
                                                             AxisOrientation.Vertical);
            // The Actual border edges are used as line ends directly, without a data-to-pixel
            // conversion.
            var xLeft = displayBorder.ActualLeft;
            var xRight = displayBorder.ActualRight;

            bool canDrawMaxLimit, canDrawMinLimit;

            CanDrawLimits(parameterController, limitType, out canDrawMinLimit, out canDrawMaxLimit);

            var limitLines = new List<DrawingLimit>();

            if (canDrawMinLimit)
            {
                float limitValueMin = CalculateLimitMinimum(displayBorder, parameterController, limitType, displayLimits, AxisOrientation.Horizontal);

                var pixelY = conversions.DataToPixelY(limitValueMin);
            
                // Both ends share pixelY, so the segment is level from xLeft to xRight.
                var drawingLimit = new DrawingLimit(xLeft, pixelY, xRight, pixelY, color, limitType);
                limitLines.Add(drawingLimit);
            }

            if (canDrawMaxLimit)
            {
                float limitValueMax = CalculateLimitMaximum(displayBorder, parameterController, limitType, displayLimits, AxisOrientation.Horizontal);

                var pixelY = conversions.DataToPixelY(limitValueMax);
            
                var drawingLimit = new DrawingLimit(xLeft, pixelY, xRight, pixelY, color, limitType);
                limitLines.Add(drawingLimit);
            }

            return limitLines.ToArray();
        }

        public static DrawingLimit[] GetVerticalDrawingLimits(IGraphicsConversions conversions,
                                                              IParameterController parameterController,
                                                              IZoomController zoomController,
                                                              IDisplayBorder displayBorder,
                                                              LimitType limitType, AtlasColor color)
        {
            // Vertical lines mark X values, so the zoom is read with AxisOrientation.Horizontal
            // (the X axis). The normalization below passes Vertical, which picks the Left and
            // Right border bounds.
            var displayLimits = CalculateZoomedDisplayLimits(zoomController, parameterController,
                                                             AxisOrientation.Horizontal);
            var yBottom = displayBorder.ActualBottom;
            var yTop = displayBorder.ActualTop;

            bool canDrawMaxLimit, canDrawMinLimit;

            CanDrawLimits(parameterController, limitType, out canDrawMinLimit, out canDrawMaxLimit);

            var limitLines = new List<DrawingLimit>();

            if (canDrawMinLimit)
            {
                float limitValueMin = CalculateLimitMinimum(displayBorder, parameterController, limitType, displayLimits, AxisOrientation.Vertical);

                var x = conversions.DataToPixelX(limitValueMin);

                
                var drawingLimit = new DrawingLimit(x, yBottom, x, yTop, color, limitType);
                limitLines.Add(drawingLimit);
            }

            if (canDrawMaxLimit)
            {
                float limitMaxValue = CalculateLimitMaximum(displayBorder, parameterController, limitType, displayLimits, AxisOrientation.Vertical);

                var x = conversions.DataToPixelX(limitMaxValue);

                
                var drawingLimit = new DrawingLimit(x, yBottom, x, yTop, color, limitType);
                limitLines.Add(drawingLimit);
            }

            return limitLines.ToArray();
        }

        /// <summary>
        /// Vertical selects the Left and Right pair, and any other orientation selects Bottom and
        /// Top. Callers pass the orientation opposite to the one they used for the zoom.
        /// </summary>
        private static float BorderLowerBoundary(AxisOrientation axisOrientation, IDisplayBorder displayBorder)
        {
            return (axisOrientation == AxisOrientation.Vertical) ? displayBorder.Left : displayBorder.Bottom;
        }

        private static float BorderUpperBoundary(AxisOrientation axisOrientation, IDisplayBorder displayBorder)
        {
            return (axisOrientation == AxisOrientation.Vertical) ? displayBorder.Right : displayBorder.Top;
        }

        /// <summary>
        /// A limit type other than Warning or Critical normalizes the value 0.
        /// </summary>
        private static float CalculateLimitMaximum(IDisplayBorder displayBorder, IParameterControllerProperties parameterProperties, LimitType limitType, DisplayLimits displayLimits, AxisOrientation axisOrientation)
        {
            double maximum = 0.0;

            switch (limitType)
            {
                case LimitType.Warning:
                    maximum = parameterProperties.WarningMaximum;
                    break;

                case LimitType.Critical:
                    maximum = parameterProperties.CriticalMaximum;
                    break;
            }

            return Normalization.NormalizeToDeviceCoords(maximum, displayLimits.DisplayMinimum, displayLimits.DisplayMaximum, BorderLowerBoundary(axisOrientation, displayBorder), BorderUpperBoundary(axisOrientation, displayBorder));
        }

        /// <summary>
        /// Same steps as CalculateLimitMaximum, applied to the minimum limits.
        /// </summary>
        private static float CalculateLimitMinimum(IDisplayBorder displayBorder,
                                              IParameterControllerProperties parameterProperties,
                                              LimitType limitType, DisplayLimits displayLimits, AxisOrientation axisOrientation)
        {
            double minimum = 0.0;

            switch (limitType)
            {
                case LimitType.Warning:
                    minimum = parameterProperties.WarningMinimum;
                    break;

                case LimitType.Critical:
                    minimum = parameterProperties.CriticalMinimum;
                    break;
            }

            return Normalization.NormalizeToDeviceCoords(minimum, displayLimits.DisplayMinimum, displayLimits.DisplayMaximum, BorderLowerBoundary(axisOrientation, displayBorder),  BorderUpperBoundary(axisOrientation, displayBorder));
        }

        /// <summary>
        /// The zoom values act as fractions of the parameter's display range. The /100 and *100
        /// cancel, leaving range * fraction + DisplayMinimum. Example: a display range of 0 to 200
        /// with zoom 0.25 to 0.75 gives 50 to 150. An orientation other than Horizontal or Vertical
        /// throws ArgumentException.
        /// </summary>
        private static DisplayLimits CalculateZoomedDisplayLimits(IZoomController zoomController,
                                            IParameterControllerProperties parameter,
                                            AxisOrientation orientation)
        {
            var range = parameter.DisplayMaximum - parameter.DisplayMinimum;

            double axisMin, axisMax;
            switch (orientation)
            {
                case AxisOrientation.Horizontal:
                    axisMin = zoomController.CurrentZoom.XAxisMinimum;
                    axisMax = zoomController.CurrentZoom.XAxisMaximum;
                    break;

                case AxisOrientation.Vertical:
                    axisMin = zoomController.CurrentZoom.YAxisMinimum;
                    axisMax = zoomController.CurrentZoom.YAxisMaximum;
                    break;

                default:
                    throw new ArgumentException("Unrecognized axis orientation: " + orientation, nameof(orientation));
            }

            var displayMinimum = ((range) / 100.0) * (axisMin * 100.0) + parameter.DisplayMinimum;
            var displayMaximum = ((range) / 100.0) * (axisMax * 100.0) + parameter.DisplayMinimum;

            return new DisplayLimits(displayMinimum, displayMaximum) ;
        }

        /// <summary>
        /// Decides from the unzoomed display range only. The maximum line is allowed when
        /// DisplayMaximum is at least the limit maximum, and the minimum line when DisplayMinimum
        /// is at most the limit minimum. Example: display 0 to 100 with warning 10 to 120 allows
        /// only the minimum line. For other limit types both limits stay 0, so a range that spans 0
        /// allows both lines.
        /// </summary>
        private static void CanDrawLimits(IParameterController parameterController, LimitType limitType, out bool canDrawMinLimit, out bool canDrawMaxLimit)
        {
            var displayMaximum = parameterController.DisplayMaximum;
            var displayMinimum = parameterController.DisplayMinimum;

            double limitValueMax = 0.0;
            double limitValueMin = 0.0;

            canDrawMaxLimit = false;
            canDrawMinLimit = false;

            switch (limitType)
            {
                case LimitType.Warning:
                    limitValueMax = parameterController.WarningMaximum;
                    limitValueMin = parameterController.WarningMinimum;
                    break;

                case LimitType.Critical:
                    limitValueMax = parameterController.CriticalMaximum;
                    limitValueMin = parameterController.CriticalMinimum;
                    break;
            }

            if (displayMaximum >= limitValueMax)
                canDrawMaxLimit = true;

            if (displayMinimum <= limitValueMin)
                canDrawMinLimit = true;
        }
    }
}
