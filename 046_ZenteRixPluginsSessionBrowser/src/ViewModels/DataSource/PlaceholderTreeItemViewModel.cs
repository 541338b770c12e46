/*
 * Inert tree node whose properties are plain auto-properties that raise no change notifications.
 * Children is never assigned, so it stays null, and SetIsChecked and VerifyCheckState do nothing.
 * A parent pushing check state down stops at this node. Because IsChecked defaults to null, a
 * parent whose only child is this node computes an indeterminate state.
 */
using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal sealed class PlaceholderTreeItemViewModel : ITreeViewItemViewModel
    {
        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        { }

        public void VerifyCheckState()
        { }

        public IDeferredNotificationObservableCollection<ITreeViewItemViewModel> Children { get; private set; }

        public string ImageResource { get; set; }

        public bool? IsChecked { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsExpanded { get; set; }

        public bool IsSelected { get; set; }

        public string Name { get; set; }

        public ITreeViewItemViewModel Parent { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
