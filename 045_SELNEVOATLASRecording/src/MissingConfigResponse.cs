namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// The answer to a unit whose configuration is missing: record without it, look for it
    /// again, or always wait for it.
    /// </summary>
    public enum MissingConfigResponse
    {
        MISSINGCONFIG_IGNORE = 0,
        MISSINGCONFIG_RETRY = 1,
        MISSINGCONFIG_ALWAYS = 2,
    }
}
