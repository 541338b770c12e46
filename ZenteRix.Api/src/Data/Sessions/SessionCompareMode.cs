namespace ZenteRix.Api.Data.Sessions
{
    public enum SessionCompareMode
    {
        None,
        TimeBased,
        LieUpLaps,
        CompareLaps
    }
}
