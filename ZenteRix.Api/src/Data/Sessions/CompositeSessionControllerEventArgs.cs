using System;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class CompositeSessionControllerEventArgs : EventArgs
    {
        /// <summary>
        /// Pairs a composite session controller with a container controller; the constructor takes
        /// the container first.
        /// </summary>
        public CompositeSessionControllerEventArgs(ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController compositeSessionController)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
            CompositeSessionController = compositeSessionController;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }

        public ICompositeSessionController CompositeSessionController { get; }
    }
}
