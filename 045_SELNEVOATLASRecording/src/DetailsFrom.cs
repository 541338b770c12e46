namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Where a recorder takes the details of the sessions it records from.
    /// </summary>
    public enum DetailsFrom
    {
        INCIDENT = 0,
        EVENT = 1,
        RECORDSESSION = 2,
    }
}
