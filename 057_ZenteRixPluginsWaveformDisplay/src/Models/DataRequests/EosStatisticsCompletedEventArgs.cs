using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    /// <summary>
    /// Raised when a round of end-of-straight statistics has been put in the display cache; carries
    /// the parameters whose cache was updated.
    /// </summary>
    public sealed class EosStatisticsCompletedEventArgs : EventArgs
    {
        public EosStatisticsCompletedEventArgs(IReadOnlyList<IParameterController> parametersUpdated)
        {
            ParametersUpdated = parametersUpdated;
        }

        public IReadOnlyList<IParameterController> ParametersUpdated { get; }
    }
}
