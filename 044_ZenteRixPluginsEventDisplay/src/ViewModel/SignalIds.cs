using System;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    /// <summary>
    /// A collection of ids of signals that this view model requires
    /// </summary>
    internal static class SignalIds
    {
        /// <summary>
        /// Attempt to select an event that is closest in timestamp to the specified time.
        /// </summary>
        public static readonly Guid SelectClosestEventToTimestampId = new Guid("{B9D5B92E-2270-4D46-870E-87CB662C2A9C}");

        /// <summary>
        /// In response to changed state due to incremental filtering, bulk loading,
        /// or global filter parameter change, update displayed events.
        /// </summary>
        public static readonly Guid UpdateDisplayWithFilteredEventCollectionId = new Guid("{E3B6ABC5-5C6F-4089-AFDF-8D6572454171}");

        /// <summary>
        /// Signaled when all events tables have completed their incremental filtering. 
        /// This signal allows the viewmodels to process the filtered events and update the event display.
        /// </summary>
        public static readonly Guid UpdateDisplayWithFilteredEventCollectionCompletedId = new Guid("{14351788-7BEE-4EAD-8437-A1214B73AA1E}");

        /// <summary>
        /// Update the event table display rate to match new frequency configuration.
        /// </summary>
        public static readonly Guid UpdateFrequencyHertzChangedId = new Guid("{9945EFAD-3CFD-4795-ABA3-0BB9F165222D}");

        /// <summary>
        /// Global search text changed.
        /// </summary>
        public static readonly Guid SearchTextChangedSignalId = new Guid("{8972E909-07CC-4CC2-A2B5-13707F3D3469}");

        /// <summary>
        /// For when the event display timer ticks in live mode. Should update the displayed events if there's anything new
        /// </summary>
        public static readonly Guid UpdateDisplayInLiveModeId = new Guid("{F98F98D1-EAEA-4FF9-B842-C83C3AB53524}");
    }
}
