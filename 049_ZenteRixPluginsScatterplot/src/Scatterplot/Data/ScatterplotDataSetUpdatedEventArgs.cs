/*
 * Event data for a data-set update, holding the Guid instance identifier passed to the
 * constructor, which cannot be changed afterwards.
 */
using System;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Data
{
    public sealed class ScatterplotDataSetUpdatedEventArgs : EventArgs
    {
        public ScatterplotDataSetUpdatedEventArgs(Guid instanceIdentifier)
        {
            InstanceIdentifier = instanceIdentifier;
        }

        public Guid InstanceIdentifier { get; }
    }
}
