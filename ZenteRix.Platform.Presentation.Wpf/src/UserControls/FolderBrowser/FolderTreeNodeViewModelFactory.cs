using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// <see cref="IFolderTreeNodeViewModelFactory"/>: a <see cref="FolderTreeNodeViewModel"/>.
    /// </summary>
    public sealed class FolderTreeNodeViewModelFactory : IFolderTreeNodeViewModelFactory
    {
        /// <summary>
        /// Every call builds a new node. The node keeps only the name, path and folder type passed
        /// here.
        /// </summary>
        public IFolderTreeNodeViewModel Create(string name, string path, bool dataSourcePath, FolderType folderType)
        {
            return new FolderTreeNodeViewModel(name, path, folderType);
        }
    }
}
