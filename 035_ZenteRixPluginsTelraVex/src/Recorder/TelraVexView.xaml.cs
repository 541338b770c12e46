using System.Windows.Controls;

namespace ZenteRix.Plugins.TelraVex.Recorder
{
    /// <summary>
    /// Interaction logic for TelraVexView.xaml
    /// </summary>
    internal partial class TelraVexView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the view holds no logic of its own.
        /// </summary>
        public TelraVexView()
        {
            InitializeComponent();
        }
    }
}
