/*
 * Turns a triggered alarm into a transient session marker when the alarm's definition asks for
 * one. SetMarker finds the composite session named in the alarm data through the session service.
 * It then picks the member session whose time range contains the alarm timestamp. It hands that
 * session's key, the alarm's name and the alarm's comment to the session marker service. If any
 * step along that path finds nothing, the call ends without a marker.
 */
using System;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Services;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Services
{
    /// <summary>
    /// Service used to create EventDefinitions (i.e. markers) based on the configuration a triggered AlarmSetDefinition/AlarmDefinition.
    /// </summary>
    internal class AlarmSetMarkerService : IAlarmSetMarkerService
    {
        /// <summary>
        /// Wrapped in Lazy so the marker service is resolved only when the SessionMarkerService
        /// property is first read, which happens only when a marker is actually added.
        /// </summary>
        private readonly Lazy<ISessionMarkerService> lazySessionMarkerService;

        private readonly ILogger logger;

        private readonly ISessionService sessionService;

        private ISessionMarkerService SessionMarkerService => this.lazySessionMarkerService.Value;

        public AlarmSetMarkerService(Lazy<ISessionMarkerService> sessionMarkerService, ILogger logger, ISessionService sessionService)
        {
            this.lazySessionMarkerService = sessionMarkerService;
            this.logger = logger;
            this.sessionService = sessionService;
        }

        /// <summary>
        /// Sets a marker if messageData's alarmDefinition is set to RaiseMarker.
        /// </summary>
        /// <param name="data">The data about the alarm that has been triggered.</param>
        /// <param name="markerStartTime">The timestamp of the alarm message that caused the trigger, to be used for marker location.</param>
        public void SetMarker(AlarmTriggeredData data, long markerStartTime)
        {
            // Alarms not configured to raise a marker return here, before any session lookup is
            // made.
            if (!data.AlarmDefinition.RaiseMarker)
            {
                return;
            }

            ICompositeSessionController compositeSessionController = this.GetCompositeSessionController(data.CompositeSessionContainerIdentifier, data.CompositeSessionIdentifier);
            // A missing composite session, or one with no member sessions, leaves nowhere to place
            // the marker, so the call returns silently without logging.
            if (compositeSessionController == null || !compositeSessionController.SessionControllers.Any())
            {
                return;
            }

            string displayName = data.AlarmDefinition.Name;
            // A null comment becomes an empty string before being passed on as the marker comment.
            string comment = data.AlarmDefinition.Comment ?? "";

            // Both bounds are inclusive, so a timestamp on a shared boundary goes to whichever
            // session comes first in SessionControllers: with sessions [100,200] and [200,300],
            // time 200 picks the first.
            ISessionController sessionController = compositeSessionController.SessionControllers
                .FirstOrDefault(s => markerStartTime >= s.StartTime && markerStartTime <= s.EndTime);
            if (sessionController == null)
            {
                this.logger.Error("Failed to create EventDefinition - could not find session for the given timestamp within composite sessions.");
                return;
            }
           
            this.SessionMarkerService.AddTransientMarker(sessionController.Key, markerStartTime, displayName, comment);
        }

        /// <summary>
        /// Two-step lookup: first the container by InstanceIdentifier, then the composite session
        /// inside it. Null comes back if either is not found, or if the container's
        /// CompositeSessions is null.
        /// </summary>
        private ICompositeSessionController GetCompositeSessionController(CompositeSessionContainerIdentifier containerIdentifier,
            CompositeSessionIdentifier compositeSessionIdentifier)
        {
            ICompositeSessionContainerController compositeSessionContainerController = this.sessionService.CompositeSessionContainerControllers
                .FirstOrDefault(x => x.InstanceIdentifier.Equals(containerIdentifier));

            return compositeSessionContainerController?.CompositeSessions?.FirstOrDefault(x => x.InstanceIdentifier.Equals(compositeSessionIdentifier));
        }
    }
}
