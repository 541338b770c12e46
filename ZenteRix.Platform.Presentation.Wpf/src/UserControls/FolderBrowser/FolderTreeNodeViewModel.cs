using System.Collections.ObjectModel;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// <see cref="IFolderTreeNodeViewModel"/>: a node of the folder browser.
    /// </summary>
    public sealed class FolderTreeNodeViewModel : BindableBase, IFolderTreeNodeViewModel
    {
        private bool isExpanded;
        private bool isSelected;
        private bool isLoading;

        /// <summary>
        /// Name, path and folder type are fixed for the node's life. Only the expansion, selection
        /// and loading flags change, and each one raises change notification through SetProperty.
        /// </summary>
        public FolderTreeNodeViewModel(string name, string path, FolderType folderType)
        {
            Name = name;
            Path = path;
            FolderType = folderType;
        }

        public string Name { get; }

        public string Path { get; }

        public FolderType FolderType { get; }

        /// <summary>
        /// Starts empty and is never replaced. The tree fills it, and the view sees additions
        /// because the collection notifies on change.
        /// </summary>
        public ObservableCollection<ITreeNodeViewModel> Children { get; } = new ObservableCollection<ITreeNodeViewModel>();

        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }
    }
}
