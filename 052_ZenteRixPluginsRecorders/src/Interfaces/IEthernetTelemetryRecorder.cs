namespace ZenteRix.Plugins.Recorders.Interfaces
{
    /// <summary>
    /// An Ethernet recorder of live telemetry.
    /// </summary>
    interface IEthernetTelemetryRecorder : IEthernetRecorder
    {
    }
}
