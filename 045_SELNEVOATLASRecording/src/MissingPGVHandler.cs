namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Handler for a pgv file that a unit needs and that is not in the pgv folders.
    /// </summary>
    public delegate void MissingPGVHandler(uint pgvConfigId, string pgvDescription);
}
