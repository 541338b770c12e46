using ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls
{
    /// <summary>
    /// A node of the folder browser: a computer, drive, share or folder, with its path.
    /// </summary>
    public interface IFolderTreeNodeViewModel : ITreeNodeViewModel
    {
        string Path { get; }

        FolderType FolderType { get; }
    }
}
