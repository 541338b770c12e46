using ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls
{
    /// <summary>
    /// Makes folder browser nodes.
    /// </summary>
    public interface IFolderTreeNodeViewModelFactory
    {
        /// <summary>
        /// The name is the shown text and the path is the location sub-folders or shares are read
        /// from.
        /// </summary>
        IFolderTreeNodeViewModel Create(string name, string path, bool dataSourcePath, FolderType folderType);
    }
}
