/*
 * Exposes session information from the support library's session management service in recorder
 * form and relays that service's live session events. Initialise must succeed before
 * GetAllSessions or GetSessionInfo are called, because both throw until then. Initialise obtains
 * and starts the service, then attaches four handlers that convert each session info and re-raise
 * it through this class's own events. Stop undoes this: it detaches the handlers, stops and
 * disposes the service and clears the initialized flag, after which Initialise builds a new
 * service.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader
{
    internal class SessionInfoProvider : ISessionInfoProvider, IStreamApiReaderModuleService
    {
        public event EventHandler<RecorderSessionInfo>? SessionStarted;
        public event EventHandler<RecorderSessionInfo>? SessionStopped;
        public event EventHandler<RecorderSessionInfo>? SessionUpdated;
        public event EventHandler<RecorderSessionAssociationInfo>? SessionAssociationUpdated;
        /// <summary>
        /// True only after Initialise has created, started and subscribed to a session management
        /// service; Stop sets it back to false.
        /// </summary>
        public bool IsInitialized { get; private set; }

        private readonly ISupportLibApi supportLibApi;
        /// <summary>
        /// Null until Initialise succeeds; the service is created through the session manager API
        /// rather than injected.
        /// </summary>
        private ISessionManagementService? sessionManagementService;

        public SessionInfoProvider(ISupportLibApi supportLibApi)
        {
            this.supportLibApi = supportLibApi;
            IsInitialized = false;
        }

        public IReadOnlyList<RecorderSessionInfo> GetAllSessions()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("SessionInfoProvider is not initialized!");
            }

            // A missing, failed or empty result becomes an empty list instead of an exception;
            // otherwise each session is converted through ConvertToRecorderSessionInfo into a new
            // list.
            var sessions = sessionManagementService?.GetAllSessions();

            if (sessions is null || sessions.Success is false || sessions.Data is null)
            {
                return Array.Empty<RecorderSessionInfo>();
            }

            return sessions.Data.Select(s => s.ConvertToRecorderSessionInfo()).ToList();
        }

        public RecorderSessionInfo? GetSessionInfo(string dataSource, string sessionKey)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("SessionInfoProvider is not initialized!");
            }

            var sessionInfo = sessionManagementService?.GetSessionInfo(dataSource, sessionKey);

            // Returns null both when the lookup fails and when it returns no data, so callers
            // cannot tell these two cases apart.
            if(sessionInfo is null || sessionInfo.Success is false || sessionInfo.Data is null)
            {
                return null;
            }

            return sessionInfo.Data.ConvertToRecorderSessionInfo();
        }

        public void Initialise()
        {
            // Once initialized, repeated calls do nothing.
            if (IsInitialized)
            {
                return;
            }

            var sessionManagerApi = supportLibApi.GetSessionManagerApi();

            // If the API is missing or service creation fails, the method returns quietly with the
            // flag still false, so a later call can try again.
            if (sessionManagerApi is null)
            {
                IsInitialized = false;
                return;
            }

            var sessionServiceResult = sessionManagerApi.CreateService();

            if (sessionServiceResult.Success is false || sessionServiceResult.Data is null)
            {
                IsInitialized = false;
                return;
            }

            sessionManagementService = sessionServiceResult.Data;

            // The service is initialised and started before the event handlers are attached.
            sessionManagementService.Initialise();
            sessionManagementService.Start();

            sessionManagementService.LiveSessionStarted += SessionManagementService_LiveSessionStarted;
            sessionManagementService.LiveSessionEnded += SessionManagementService_LiveSessionEnded;
            sessionManagementService.LiveSessionStateChange += SessionManagementService_LiveSessionStateChange;
            sessionManagementService.NewAssociationDetected += SessionManagementService_NewAssociationDetected;

            IsInitialized = true;
        }

        public void Stop()
        {
            if (!IsInitialized)
            {
                return;
            }

            // The handlers are detached before Stop and Dispose, so no event the service raises
            // while shutting down reaches this class.
            if (sessionManagementService is not null)
            {
                sessionManagementService.LiveSessionStarted -= SessionManagementService_LiveSessionStarted;
                sessionManagementService.LiveSessionEnded -= SessionManagementService_LiveSessionEnded;
                sessionManagementService.LiveSessionStateChange -= SessionManagementService_LiveSessionStateChange;
                sessionManagementService.NewAssociationDetected -= SessionManagementService_NewAssociationDetected;

                sessionManagementService.Stop();
                sessionManagementService.Dispose();
            }

            IsInitialized = false;
        }


        private void SessionManagementService_NewAssociationDetected(object? sender, ISessionAssociationInfo e)
        {
            // Both sessions of the association are converted and paired with the group value, and
            // this class rather than the service is passed as the sender.
            SessionAssociationUpdated?.Invoke(this, new RecorderSessionAssociationInfo(e.MainSessionInfo.ConvertToRecorderSessionInfo(), e.AssociateSessionInfo.ConvertToRecorderSessionInfo(), e.Group));
        }

        private void SessionManagementService_LiveSessionStateChange(object? sender, ISessionInfo e)
        {
            SessionUpdated?.Invoke(this, e.ConvertToRecorderSessionInfo());
        }
        private void SessionManagementService_LiveSessionEnded(object? sender, ISessionInfo e)
        {
            SessionStopped?.Invoke(this, e.ConvertToRecorderSessionInfo());
        }

        private void SessionManagementService_LiveSessionStarted(object? sender, ISessionInfo e)
        {
            SessionStarted?.Invoke(this, e.ConvertToRecorderSessionInfo());
        }
    }
}
