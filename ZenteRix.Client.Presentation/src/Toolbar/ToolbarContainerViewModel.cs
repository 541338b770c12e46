using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZenteRix.Api.Presentation.Toolbar;

namespace ZenteRix.Client.Presentation.Toolbar
{
    /// <summary>
    /// A toolbar for binding to a WPF ToolBar in a ToolBarTray (Band and BandIndex).
    /// </summary>
    public sealed class ToolbarContainerViewModel : IToolbarContainerViewModel, INotifyPropertyChanged
    {
        private int band;
        private int bandIndex;

        /// <summary>
        /// The name is the category that ToolbarRegistry matches toolbars by.
        /// </summary>
        public ToolbarContainerViewModel(string name)
        {
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }

        public int Band
        {
            get => band;
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                band = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Band)));
            }
        }

        public int BandIndex
        {
            get => bandIndex;
            set
            {
                bandIndex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BandIndex)));
            }
        }

        /// <summary>
        /// Items is observable, so buttons added after binding reach the bound ToolBar.
        /// </summary>
        public IList<IToolbarItemViewModel> Items { get; } = new ObservableCollection<IToolbarItemViewModel>();
    }
}
