using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The set whose parameters the parameter browser shows (null when there is none).
    /// </summary>
    public sealed class ParameterBrowserRefreshEventArgs : EventArgs
    {
        public ParameterBrowserRefreshEventArgs(ICompositeSessionContainerController compositeSessionContainerController)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }
    }
}
