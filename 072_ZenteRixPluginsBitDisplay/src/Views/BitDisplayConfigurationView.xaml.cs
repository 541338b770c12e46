namespace ZenteRix.Plugins.BitDisplay.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BitDisplayConfigurationView.xaml
    /// </summary>
    internal partial class BitDisplayConfigurationView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BitDisplayConfigurationView"/> class.
        /// </summary>
        public BitDisplayConfigurationView()
        {
            // Loads the XAML markup: the configuration file path and its browse button.
            this.InitializeComponent();
        }
    }
}
