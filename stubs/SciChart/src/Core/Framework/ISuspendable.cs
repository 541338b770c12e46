// Stand-in for SciChart.Core.Framework.ISuspendable (SciChart WPF charts): something whose updates can be held back while several changes are made.
using System;

namespace SciChart.Core.Framework
{
    public interface ISuspendable
    {
        /// <summary>
        /// Holds updates back until the returned object is disposed.
        /// </summary>
        IDisposable SuspendUpdates();
    }
}
