/*
 * Code-behind for the display view: it loads its XAML and provides the settable Title that
 * IDisplay requires.
 */
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.PCUDash.Views
{
    internal partial class PcuDashDisplayView : UserControl, IDisplay
    {
        public PcuDashDisplayView()
        {
            InitializeComponent();
        }

        public string Title { get; set; }
    }
}
