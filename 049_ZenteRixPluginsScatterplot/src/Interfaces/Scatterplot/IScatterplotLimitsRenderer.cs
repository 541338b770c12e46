/*
 * Contracts for per-set limit drawing. IScatterplotLimits ties a display set to a color and
 * announces color changes. The renderer adds sets, removes them by Guid and applies a display
 * limit to one of them.
 */
using System;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public interface IScatterplotLimits
    {
        IScatterplotDisplaySet ParameterDisplaySet { get; }

        AtlasColor Color { get; }

        event EventHandler ColorChanged;
    }

    public interface IScatterplotLimitsRenderer : IGraphicsItem, IDisposable
    {
        void AddDisplaySet(IScatterplotDisplaySet parameterDisplaySet);

        void RemoveDisplaySet(Guid instanceIdentifier);

        void ApplyDisplayLimit(Guid instanceIdentifier);
    }
}
