namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// How a composite session's sessions are used: for analysis, or compared with each other
    /// (a mode that changes nothing in the composite session itself).
    /// </summary>
    public enum CompositeSessionMode
    {
        UseForAnalysis,
        SessionComparison
    }
}
