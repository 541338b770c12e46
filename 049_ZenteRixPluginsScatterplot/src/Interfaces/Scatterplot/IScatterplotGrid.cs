/*
 * Contracts for grid drawing. The grid keeps its entries in a concurrent dictionary keyed by Guid,
 * and each entry has an orientation, line positions and a color. Rebuild works from an axis list,
 * and UpdateGridPositions passes new positions for one entry by identifier.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public interface IScatterplotGridDetails
    {
        Orientation Orientation { get; set; }
        float[] Positions { get; set; }
        AtlasColor Color { get; set; }
        System.Guid InstanceIdentifier { get; }
    }

    public interface IScatterplotGrid : IGraphicsItem, System.IDisposable
    {
        ConcurrentDictionary<System.Guid, IScatterplotGridDetails> Grids { get; set; }
        GridSize Size { get; set; }
        GridLines Lines { get; set; }
        int CustomGridSize { get; set; }
        void Rebuild(IList<IScatterplotAxis> axisCollection);
        void UpdateGridPositions(System.Guid instanceIdentifier, float[] positions);
    }
}
