using System;
using System.Collections.Generic;
using ZenteRix.Plugins.Dashboard.Viewer.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    /// <summary>
    /// The run monitor answered a car status request with the status of each car.
    /// </summary>
    internal sealed class CarStatusUpdatedEventArgs : EventArgs
    {
        public CarStatusUpdatedEventArgs(IList<CarStatus> carStatusDetails)
        {
            CarStatusDetails = carStatusDetails;
        }

        public IList<CarStatus> CarStatusDetails { get; }
    }
}
