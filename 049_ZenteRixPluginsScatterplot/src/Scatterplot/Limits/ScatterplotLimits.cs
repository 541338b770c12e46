/*
 * Holds the colour used for one display set's limit lines, kept in step with the display set's own
 * colour. ColorChanged is raised only when that colour actually changes. The subscription made in
 * the constructor is removed on disposal, so the display set stops referencing this object.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Limits
{
    public class ScatterplotLimits : DisposableBase, IScatterplotLimits
    {
        public ScatterplotLimits(IScatterplotDisplaySet parameterDisplaySet)
        {
            ParameterDisplaySet = parameterDisplaySet;

            Color = ParameterDisplaySet.Color;
            ParameterDisplaySet.ColorChanged += HandleColorChanged;
        }

        public event EventHandler? ColorChanged;

        public AtlasColor Color { get; private set; }

        public IScatterplotDisplaySet ParameterDisplaySet { get; }

        protected override void OnDisposeManagedResources()
        {
            ParameterDisplaySet.ColorChanged -= HandleColorChanged;
        }

        private void HandleColorChanged(object? sender, EventArgs e)
        {
            // Repeated notifications with an unchanged colour raise nothing, so listeners do not
            // refresh needlessly.
            if (Color != ParameterDisplaySet.Color)
            {
                Color = ParameterDisplaySet.Color;
                ColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
