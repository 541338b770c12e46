using System.Windows.Controls;

using ZenteRix.Plugins.ErrorDisplay.Interfaces;

namespace ZenteRix.Plugins.ErrorDisplay.Views
{
    /// <summary>
    /// Interaction logic for ErrorDisplayView.xaml
    /// </summary>
    public partial class ErrorDisplayView : UserControl, IErrorDisplayView
    {
        public ErrorDisplayView()
        {
            // Loads the XAML, which holds only the empty named user control.
            this.InitializeComponent();
        }
        
        /// <summary>
        /// A plain property with no change notification, so bindings read it only once.
        /// </summary>
        public string Title { get; set; }
    }
}
