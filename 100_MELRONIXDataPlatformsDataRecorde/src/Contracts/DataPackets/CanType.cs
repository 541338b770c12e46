namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    /// <summary>
    /// Direction of a CAN frame on the bus.
    /// </summary>
    public enum CanType
    {
        Receive, 
        Transmit,
        // Names the stream reader (102) and the USB logger recorder (083) map their own values to.
        Can,
        Fd,
        AllCan,
        RxCan
    }
}
