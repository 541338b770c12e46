using System;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A scatterplot data set that has managed dispositioning.
    /// In the usual case, the disposition of an item is controlled by its disposed state.
    /// But this is a resource that is pooled.
    /// </summary>
    public interface IManagedScatterplotDataSet : IScatterplotDataSet, ICloneable
    {
        /// <summary>
        /// Fires when all references to this data set have been returned.
        /// </summary>
        event EventHandler Released;

        /// <summary>
        /// An identifier for this reference. This allows us to find outstanding references.
        /// </summary>
        Guid Identifier { get; }

        /// <summary>
        /// Adds a reference to this data set so that it cannot be released.
        /// </summary>
        /// <returns>An item which, when disposed, releases the reference.</returns>
        IDisposable AddRef();
    }
}
