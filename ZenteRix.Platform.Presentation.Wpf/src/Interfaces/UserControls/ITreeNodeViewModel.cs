using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls
{
    /// <summary>
    /// A node of a tree view: its name, children and state in the tree.
    /// </summary>
    public interface ITreeNodeViewModel : INotifyPropertyChanged
    {
        string Name { get; }

        ObservableCollection<ITreeNodeViewModel> Children { get; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        /// <summary>
        /// True while the node's children are being read.
        /// </summary>
        bool IsLoading { get; set; }
    }
}
