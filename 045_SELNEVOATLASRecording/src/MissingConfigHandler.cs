namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Handler for a unit configuration that is missing, or that has been found after being missing.
    /// </summary>
    public delegate void MissingConfigHandler(uint configId);
}
