using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta
{
    /// <summary>
    /// Provides the logic handling time difference calculations for the TimeDelta feature.
    /// This also depends on the event control, event markers logic ie.processing tooltips from related concrete UI classes.
    /// </summary>
    internal interface ITimeDeltaProcessor
    {
        ICompositeSessionController ActivePrimarySession { get; }
        /// <summary>
        /// Null when no cursor point is set; used when Start is Cursor.
        /// </summary>
        long? FromCursorPoint { get; set; }
        TimeDiffStart Start { get; set; }

        void GenerateTimeDeltaData(ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController session);

        /// <summary>
        /// Fills a parameter's data results with default values up to the given length.
        /// </summary>
        void UpdateDefaultDataResults(ParameterBoxedDataForCache paramCacheItem, int dataResultLength);
    }
}
