namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations
{
    /// <summary>
    /// Whether a CAN frame was transmitted or received by the logger.
    /// </summary>
    public enum CanTxRx
    {
        Tx,
        Rx
    }
}
