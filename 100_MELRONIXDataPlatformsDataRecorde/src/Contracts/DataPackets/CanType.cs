namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    /// <summary>
    /// Direction of a CAN frame on the bus.
    /// </summary>
    public enum CanType
    {
        Receive, 
        Transmit
    }
}
