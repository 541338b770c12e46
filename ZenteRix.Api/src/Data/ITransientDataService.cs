using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Adds parameters and data held only in memory to a composite session.
    /// </summary>
    public interface ITransientDataService
    {
        /// <summary>
        /// Both overloads report success as a bool. This overload places values at a fixed interval
        /// from startTime. The next pairs each value with its own timestamp, so the two arrays
        /// should match in length.
        /// </summary>
        bool AddData(ICompositeSessionController compositeSessionController, string parameterIdentifier, long startTime, long interval, double[] values);

        bool AddData(ICompositeSessionController compositeSessionController, string parameterIdentifier, long[] timestamps, double[] values);

        bool AddParameter(ICompositeSessionController compositeSessionController, string identifier, string name, string description,
            string[] groups, double minimum, double maximum);

        bool RemoveData(ICompositeSessionController compositeSessionController, string parameterIdentifier);

        bool RemoveParameter(ICompositeSessionController compositeSessionController, string parameterIdentifier);
    }
}
