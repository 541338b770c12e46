/*
 * Code-behind for the print options control that loads its XAML and implements IView.
 */
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.Scatterplot.ViewModels;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Scatterplot.Views
{
    /// <summary>
    /// Interaction logic for ScatterplotPrintOptionsView.xaml
    /// </summary>
    public partial class ScatterplotPrintOptionsView : UserControl, IView
    {
        public ScatterplotPrintOptionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit IView member forwarding to the control's own DataContext, so a view model set
        /// through IView is what the XAML bindings use.
        /// </summary>
        object IView.DataContext
        {
            get
            {
                return base.DataContext;
            }
            set
            {
                base.DataContext = value;
            }
        }
    }
}
