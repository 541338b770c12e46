using System;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Fixed identifiers that the signal queues dispatch on to tell signal kinds apart.
    /// </summary>
    public static class SignalIds
    {
        /// <summary>
        /// Every id here must stay unique and unchanged. The queues tell signal kinds apart by
        /// these values alone, so a duplicated or altered id sends a signal to the handlers of
        /// another kind.
        /// </summary>
        public static readonly Guid CompositeSessionContainerChangedId = new Guid("{03264F92-4045-494C-9EAC-CC8B149DB235}");
        public static readonly Guid DataPointModeChangedId = new Guid("{E6BB9C04-A60E-487E-B95C-AD9AA13EBAD2}");
        public static readonly Guid FixedFrequencyHertzChangedId = new Guid("{62E2A5BC-0E3C-40DE-B5FD-65D6F07A8288}");
        public static readonly Guid FixedSampleCountChangedId = new Guid("{E279686F-347D-4B2C-A2DA-D604F716FF02}");
        public static readonly Guid UpdateFrequencyHertzChangedId = new Guid("{61698956-B881-46AF-A859-A4A974AB47FA}");
        public static readonly Guid IsLiveChangedId = new Guid("{DD0CF3A2-6E0A-4A28-AB87-8000E2CA35D3}");
        public static readonly Guid LinkedParameterDataRefreshCompletedId = new Guid("{A4C239C1-976B-4463-8117-D9B060DCFCE2}");
        public static readonly Guid RequestDataRefreshId = new Guid("{CD51B92F-1B28-4DC7-B38B-F196B57EB3F3}");
        public static readonly Guid DataSeriesChangedId = new Guid("{0FE19460-A52B-4F82-922A-B5921B0C8187}");
        public static readonly Guid InvalidateId = new Guid("{CAEC4AA3-18F0-4BC6-821F-EAF2070AC444}");
    }
}
