/*
 * Contract for a named group of metric counters that reports whether it is initialized and passes
 * its current values as a float array to a logging callback.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.Performance
{
	internal interface ICountersGroup
    {
        List<IMetricsCounter2> Counters { get; }        
        string[] GroupNames { get; }
        string Identifier { get; }
        bool IsInitialized { get; }

        void LogCurrentValues(System.Action<float[]> logValues);
    }
}
