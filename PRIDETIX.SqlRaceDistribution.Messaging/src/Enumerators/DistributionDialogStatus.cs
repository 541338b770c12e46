namespace PRIDETIX.SqlRaceDistribution.Messaging.Enumerators
{
    /// <summary>
    /// State of a distribution dialogue (a Service Broker conversation) as a controller reports it.
    /// </summary>
    public enum DistributionDialogStatus
    {
        StartedStatus,
        ConversingStatus,
        TerminatedStatus,
        ErrorStatus
    }
}
