using System;
using System.Linq;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Data.Parameters;
using ZenteRix.Client.Platform.Sessions;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="ITransientDataService"/>: parameters held only in memory by a loaded composite session, and their
    /// samples. Each call answers false when the composite session is not one the program loaded, the parameter is
    /// unknown (or, when added, already there), or the data is not one value a time.
    /// </summary>
    public sealed class TransientDataService : ITransientDataService
    {
        public bool AddData(ICompositeSessionController compositeSessionController, string parameterIdentifier, long startTime, long interval, double[] values)
        {
            if (values == null)
            {
                return false;
            }

            return AddData(compositeSessionController, parameterIdentifier, values.Select((_, i) => startTime + i * interval).ToArray(), values);
        }

        public bool AddData(ICompositeSessionController compositeSessionController, string parameterIdentifier, long[] timestamps, double[] values)
        {
            var parameter = (compositeSessionController as CompositeSessionController)?.GetTransientParameter(parameterIdentifier);
            if (parameter == null || timestamps == null || values == null || timestamps.Length != values.Length)
            {
                return false;
            }

            parameter.AddSamples(timestamps, values);
            return true;
        }

        public bool AddParameter(ICompositeSessionController compositeSessionController, string identifier, string name, string description,
            string[] groups, double minimum, double maximum)
        {
            return compositeSessionController is CompositeSessionController compositeSession && !string.IsNullOrWhiteSpace(identifier)
                && compositeSession.AddTransientParameter(new TransientParameter(identifier, name, description, groups, minimum, maximum, compositeSession.Key));
        }

        public bool RemoveData(ICompositeSessionController compositeSessionController, string parameterIdentifier)
        {
            var parameter = (compositeSessionController as CompositeSessionController)?.GetTransientParameter(parameterIdentifier);
            parameter?.ClearSamples();
            return parameter != null;
        }

        public bool RemoveParameter(ICompositeSessionController compositeSessionController, string parameterIdentifier)
        {
            return (compositeSessionController as CompositeSessionController)?.RemoveTransientParameter(parameterIdentifier) ?? false;
        }
    }
}
