using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.AxisMapping
{
    /// <summary>
    /// The axis of a mapping instance as the displays zoom over it: values into a lap are read in the set's primary
    /// composite session.
    /// </summary>
    public sealed class GenericAxisAdapter : IGenericAxisAdapter
    {
        /// <summary>
        /// A zoom keeps at least one unit of the axis, as a composite session's zoom keeps at least one nanosecond.
        /// </summary>
        private const double MinRangeAllowed = 1;

        private readonly IXAxisMappingInstance xAxisMappingInstance;
        private readonly ICompositeSessionContainerController compositeSessionContainerController;

        public GenericAxisAdapter(IXAxisMappingInstance xAxisMappingInstance, ICompositeSessionContainerController compositeSessionContainerController)
        {
            this.xAxisMappingInstance = xAxisMappingInstance;
            this.compositeSessionContainerController = compositeSessionContainerController;
        }

        public double GetMinRangeAllowed()
        {
            return MinRangeAllowed;
        }

        public double GetValueIntoLapOf(long timestamp)
        {
            return xAxisMappingInstance.GetValueIntoLapOf(compositeSessionContainerController.PrimaryCompositeSession, timestamp);
        }
    }
}
