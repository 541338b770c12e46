namespace ZenteRix.Api
{
    /// <summary>
    /// What a folder copy does with a file that already exists at the destination.
    /// </summary>
    public enum DuplicateFileAction
    {
        Replace,
        Skip
    }
}
