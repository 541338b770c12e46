/*
 * Callbacks the application service pushes over a duplex session: client connection, exit and
 * message notices, new laps and session events, sessions loaded and removed, and telemetry start
 * and stop. None is marked IsOneWay, so despite returning void each is request-reply and the
 * service waits for the client's reply.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    public interface IApplicationCallbackService
    {
        [OperationContract]
        void OnClientConnected(string clientName);

        [OperationContract]
        void OnExit();

        [OperationContract]
        void OnMessageReceived(string message);

        [OperationContract]
        void OnNewLap(NewLap newLap);

        [OperationContract]
        void OnNewSessionEvent(NewSessionEvent newSessionEvent);

        [OperationContract]
        void OnSessionLoaded(SessionLoaded sessionLoaded);

        [OperationContract]
        void OnSessionRemoved(SessionRemoved sessionRemoved);

        [OperationContract]
        void OnTelemetryStarted(TelemetryMapping telemetryMapping);

        [OperationContract]
        void OnTelemetryStopped(TelemetryMapping telemetryMapping);
    }
}
