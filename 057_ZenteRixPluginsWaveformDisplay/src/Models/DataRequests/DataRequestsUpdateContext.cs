using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;
using ZenteRix.Platform;

using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using static ZenteRix.Api.Presentation.Extensions.DisplayPropertyOptionsExtensions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    internal sealed class DataRequestsUpdateContext
    {
        // If there are multiple requets due to panning or zooming, this is the wall time interval that data requests will be updated.
        public const AutoDataRefreshRatesHz ThrottleDataRequestsRateHz = AutoDataRefreshRatesHz.Hz_3;

        // If there are multiple requets due to panning or zooming, this is the wall time interval that data requests will be updated.
        public static readonly TimeSpan ThrottleDataRequestsIntervalMilliseconds = ThrottleDataRequestsRateHz.ConvertToTimeSpan();

        /// <summary>
        /// Initial interval handed to the throttler alongside the 3 Hz interval; the throttler's
        /// use of the two values is not defined here.
        /// </summary>
        private static readonly TimeSpan ThrottleDataRequestsDefaultIntervalMilliseconds = TimeSpan.FromMilliseconds(200);

        #region Constructors

        public DataRequestsUpdateContext(ITimeProvider timeProvider)
        {
            TimeProvider = timeProvider;
        }
        #endregion

        /// <summary>
        /// Per parameter set request state; fields are public and changed in place by callers.
        /// </summary>
        internal sealed class RequestDetails
        {
            public Guid Id;
            /// <summary>
            /// Each request starts with its own unvalidated data object, so details never share one
            /// instance.
            /// </summary>
            public ValidatedRequestData Data = new ValidatedRequestData(false);
            public bool IsRequestProcessing;
            public DateTime RequestStartedAtUtc;
            public DateTime RequestCompletedAtUtc;
        }

        public Guid CurrentLeftToRightMakeDataRequestsTaskId { get; set; } = Guid.Empty;

        public Guid CurrentMakeDataRequestsTaskId { get; set; } = Guid.Empty;

        /// <summary>
        /// Built from static fields, so both intervals are set before any instance is created and
        /// are shared by every context.
        /// </summary>
        public WallClockThrottler DataRequestsThrottler { get; } = new WallClockThrottler(ThrottleDataRequestsDefaultIntervalMilliseconds, ThrottleDataRequestsIntervalMilliseconds);

        public TimeSpan DataRequestsMaxUpdateInterval { get; set; }

        public bool FullRequestRequired { get; set; }

        /// <summary>
        /// Concurrent dictionary keyed by string, so it can be changed from more than one thread.
        /// </summary>
        public ConcurrentDictionary<string, GenericXAxisDataRequest> GenericXRequests { get; } = new ConcurrentDictionary<string, GenericXAxisDataRequest>();

        public bool InGenericXAxisMode { get; set; }

        public LeftToRightMakeDataRequests MostRecentLeftToRightMakeDataRequestsSignal { get; set; } = null;

        public MakeDataRequests MostRecentMakeDataRequestsSignal { get; set; } = null;

        public bool ProcessNow { get; set; }

        /// <summary>
        /// Parameter set controllers that are used for the relevant requests.
        /// </summary>
        public Dictionary<Guid, IParameterSetController> ParameterSetControllers { get; } = new Dictionary<Guid, IParameterSetController>();

        /// <summary>
        /// Plain Dictionary, unlike GenericXRequests, so callers must keep access to it on one
        /// thread.
        /// </summary>
        public Dictionary<Guid, RequestDetails> ParameterSetIdsToDataRequest { get; } = new Dictionary<Guid, RequestDetails>();

        public List<Guid> PendingParameterSetIdsToMakeDataRequestsFor { get; } = new List<Guid>();

        public ITimeProvider TimeProvider { get; }

        /// <summary>
        /// This is the left-to-right operation valid request data
        /// </summary>
        public ValidatedRequestData ValidatedLeftToRightRequestData { get; set; }

        /// <summary>
        /// This is the accumulated validated request information, either from 'MakeDataRequests' or 'TimeChanged' from the LeftToRightOperationsController.
        /// </summary>
        public ValidatedRequestData ValidatedRequestData { get; set; }

        public IXAxisMappingInstance XAxisMappingInstance { get; set; }

        /// <summary>
        /// Resets task ids to Guid.Empty and drops the latest signals, pending ids, per-set request
        /// details and generic x-axis requests. Parameter set controllers, validated data, mode
        /// flags and the x-axis mapping are kept.
        /// </summary>
        public void ClearAllQueuedRequests()
        {
            CurrentLeftToRightMakeDataRequestsTaskId = Guid.Empty;
            CurrentMakeDataRequestsTaskId = Guid.Empty;
            MostRecentMakeDataRequestsSignal = null;
            MostRecentLeftToRightMakeDataRequestsSignal = null;
            // Pending ids and the per-set request details are cleared together so no pending id is
            // left without its details entry.
            PendingParameterSetIdsToMakeDataRequestsFor.Clear();
            ParameterSetIdsToDataRequest.Clear();
            GenericXRequests.Clear();
        }
    }
}
