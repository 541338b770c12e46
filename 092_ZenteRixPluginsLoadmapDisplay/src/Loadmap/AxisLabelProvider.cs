/*
 * Turns bucket-index axis values into labels in the parameter's units: each index is scaled by
 * display range per bucket, offset by the display minimum, then formatted by the parameter
 * controller, and cursor labels reuse the same formatting.
 */
using System;

using ZenteRix.Api.Data.Parameters;

using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
    internal sealed class AxisLabelProvider : LabelProviderBase
    {
        private readonly IParameterController parameterController;
        private readonly double multiplier;

        public AxisLabelProvider(IParameterController parameterController, double bucketCount)
            : base()
        {
            this.parameterController = parameterController;
            // Parameter units per bucket: a display range 0 to 100 with 10 buckets gives 10, so
            // index 3 formats as 30; a bucketCount of zero makes this infinite or NaN.
            multiplier = (parameterController.DisplayMaximum - parameterController.DisplayMinimum) / bucketCount;
        }

        public override string FormatCursorLabel(IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }

        public override string FormatLabel(IComparable dataValue)
        {
            return parameterController?.FormatValue(parameterController.DisplayMinimum + (double)dataValue * multiplier);
        }
    }
}
