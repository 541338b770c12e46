/*
 * Plain data for one axis's grid: its colour, owning axis identifier, line orientation and the
 * tick positions, in data units, at which lines are drawn.
 */
using ZenteRix.Api.Core;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Grid
{
    public class ScatterplotGridDetails : IScatterplotGridDetails
    {
        public AtlasColor Color { get; set; }

        public Guid InstanceIdentifier { get; set; }

        public Orientation Orientation { get; set; }

        public float[] Positions { get; set; }
    }
}
