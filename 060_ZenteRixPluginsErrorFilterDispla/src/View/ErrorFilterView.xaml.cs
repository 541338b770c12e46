/*
 * Code-behind for a WPF user control that loads its XAML and carries a plain, settable Title as an
 * IDisplay.
 */
using System.Windows.Controls;

using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.ErrorFilterDisplay.Interfaces;

namespace ZenteRix.Plugins.ErrorFilterDisplay.View
{
    internal partial class ErrorFilterView : UserControl, IDisplay
    {
        public ErrorFilterView()
        {
            InitializeComponent();
        }

        public string Title { get; set; }
    }
}
