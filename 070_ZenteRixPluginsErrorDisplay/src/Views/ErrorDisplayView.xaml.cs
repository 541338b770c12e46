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
            // Loads the XAML: the search box and the unmasked and masked error lists.
            this.InitializeComponent();
        }
        
        /// <summary>
        /// A plain property with no change notification, so bindings read it only once.
        /// </summary>
        public string Title { get; set; }
    }
}
