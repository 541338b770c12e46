using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.BarDisplay.Interfaces;
using ZenteRix.Plugins.BarDisplay.ViewModels;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    /// <summary>
    /// Interaction logic for BarDisplayView.xaml
    /// </summary>
    public partial class BarDisplayView : UserControl, IBarDisplayView
    {
        public BarDisplayView()
        {
            InitializeComponent();
            DataContextChanged += HandleDataContextChanged;
        }

        private BarDisplayViewModel barDisplayViewModel;

        /// <summary>
        /// Unhooks the previous view model before hooking the new one, so a replaced data context
        /// raises no more events here.
        /// </summary>
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.barDisplayViewModel != null)
            {
                this.barDisplayViewModel.PropertyChanged -= HandleBarDisplayViewModelPropertyChanged;
            }

            barDisplayViewModel = e.NewValue as BarDisplayViewModel;
            if (this.barDisplayViewModel != null)
            {
                this.barDisplayViewModel.PropertyChanged += HandleBarDisplayViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Runs on the view model's thread for every property change, but only "ParametersView"
        /// triggers the refresh below.
        /// </summary>
        private void HandleBarDisplayViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // if it is the first time the parameters are populated then call 'OnPropertyChanged' so that the converters are called and the correct scale can be chosen
            // for rampWidth and gauge height
            if (e.PropertyName == "ParametersView")
            {
                // A fake ActualWidth change (old width to width + 1) makes the size bindings
                // evaluate again without a real resize.
                this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(ActualWidthProperty, BarDisplayViewControl.ActualWidth,
                    BarDisplayViewControl.ActualWidth + 1));
            }
        }

        public string Title { get; set; }

        double IBarDisplayView.ActualHeight => ActualHeight;

        double IBarDisplayView.ActualWidth => ActualWidth;
    }
}
