namespace PRIDETIX.SqlRaceDistribution.Messaging
{
    /// <summary>
    /// Kind of a distribution that a controller runs.
    /// </summary>
    public enum DistributionType
    {
        Test
    }
}
