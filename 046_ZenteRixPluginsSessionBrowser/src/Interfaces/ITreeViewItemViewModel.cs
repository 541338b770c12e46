/*
 * Contract for a tree node with a parent link and a child collection. IsChecked is bool?, so it
 * can hold null besides true and false, and SetIsChecked takes flags for updating children and
 * parent.
 */
using System.ComponentModel;
using ZenteRix.Api;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    public interface ITreeViewItemViewModel : INotifyPropertyChanged
    {
        IDeferredNotificationObservableCollection<ITreeViewItemViewModel> Children { get; }

        string ImageResource { get; set; }

        bool? IsChecked { get; set; }

        bool IsEnabled { get; set; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        string Name { get; set; }

        ITreeViewItemViewModel Parent { get; set; }

        void SetIsChecked(bool? value, bool updateChildren, bool updateParent);

        void VerifyCheckState();
    }
}
