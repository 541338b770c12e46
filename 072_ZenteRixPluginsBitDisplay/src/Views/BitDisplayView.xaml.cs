namespace ZenteRix.Plugins.BitDisplay.Views
{
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Plugins.BitDisplay.Properties;

    /// <summary>
    /// Interaction logic for BitDisplayView.xaml
    /// </summary>
    internal partial class BitDisplayView : IDisplay
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BitDisplayView" /> class.
        /// </summary>
        public BitDisplayView()
        {
            // Loads the XAML markup for the display control.
            this.InitializeComponent();
        }

        #endregion

        /// <summary>
        /// The IDisplay title, which the host can set.
        /// </summary>
        public string Title { get; set; }
    }
}
