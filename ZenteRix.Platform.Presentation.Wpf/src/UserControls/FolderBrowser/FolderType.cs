namespace ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// What a node of the folder browser is.
    /// </summary>
    public enum FolderType
    {
        /// <summary>
        /// A node with no folder of its own (the browser's roots).
        /// </summary>
        Empty,
        Computer,
        LocalDrive,
        NetworkFileShare,
        Folder
    }
}
