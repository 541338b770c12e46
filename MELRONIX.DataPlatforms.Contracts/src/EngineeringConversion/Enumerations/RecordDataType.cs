namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations
{
    /// <summary>
    /// What a data buffer holds: a session marker or a packet of logged data, and which kind.
    /// </summary>
    public enum RecordDataType
    {
        METADATA_ONLY,
        STOP_RECORDING_SESSION,
        PACKET,
        CanData,
        GpsData,
        EvtData
    }
}
