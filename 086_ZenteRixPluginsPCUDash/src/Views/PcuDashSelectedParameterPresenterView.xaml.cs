/*
 * Code-behind for the selected-parameter presenter view. It loads its XAML and maps the
 * interface's DataContext onto the control's own DataContext.
 */
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;

namespace ZenteRix.Plugins.PCUDash.Views
{
    internal partial class PcuDashSelectedParameterPresenterView : UserControl, ISelectedParameterPresenterView
    {
        public PcuDashSelectedParameterPresenterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit implementation, so setting the data context through the interface reaches the
        /// XAML bindings just as setting the control's property does.
        /// </summary>
        object ISelectedParameterPresenterView.DataContext
        {
            get => base.DataContext;
            set => base.DataContext = value;
        }
    }
}
