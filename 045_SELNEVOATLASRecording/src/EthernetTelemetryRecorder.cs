namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Records the live telemetry that a car's units send over Ethernet.
    /// </summary>
    public sealed class EthernetTelemetryRecorder : EthernetRecorderModule
    {
        internal EthernetTelemetryRecorder()
            : base("Ethernet telemetry recorder")
        {
        }
    }
}
