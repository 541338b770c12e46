namespace ZenteRix.Plugins.Recorders.Interfaces
{
    /// <summary>
    /// An Ethernet recorder that offloads sessions stored on the unit.
    /// </summary>
    interface IEthernetOffloadRecorder : IEthernetRecorder
    {
    }
}
