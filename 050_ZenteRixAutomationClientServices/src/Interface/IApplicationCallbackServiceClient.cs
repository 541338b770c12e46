/*
 * Declares a COM-visible callback contract for application events: client connection, exit,
 * received messages, new laps, session events, session load and removal, and telemetry start and
 * stop.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("BEE209AE-C3E3-419D-8218-02D2507E38D5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IApplicationCallbackServiceClient
    {
        void OnClientConnected(string clientName);

        void OnExit();

        void OnMessageReceived(string message);

        void OnNewLap(NewLap newLap);

        void OnNewSessionEvent(NewSessionEvent newSessionEvent);

        void OnSessionLoaded(SessionLoaded sessionLoaded);

        void OnSessionRemoved(SessionRemoved sessionRemoved);

        void OnTelemetryStarted(TelemetryMapping telemetryMapping);

        void OnTelemetryStopped(TelemetryMapping telemetryMapping);
    }
}
