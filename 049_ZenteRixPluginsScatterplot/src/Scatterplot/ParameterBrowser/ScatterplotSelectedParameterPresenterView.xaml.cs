/*
 * A WPF user control that loads its markup in the constructor and lets the presenter interface
 * read and write the control's own data context.
 */
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.ParameterBrowser
{
    /// <summary>
    /// Interaction logic for ScatterplotSelectedParameterPresenterView.xaml
    /// </summary>
    internal partial class ScatterplotSelectedParameterPresenterView : UserControl, IScatterplotSelectedParameterPresenterView
    {
        public ScatterplotSelectedParameterPresenterView()
        {
            InitializeComponent();
        }

        #region IScatterplotSelectedParameterPresenterView Interface Implementation

        /// <summary>
        /// The explicit implementation forwards to the inherited DataContext, so a view model
        /// assigned through the interface becomes the binding source of the XAML.
        /// </summary>
        object ISelectedParameterPresenterView.DataContext { get => base.DataContext; set => base.DataContext = value; }

        #endregion
    }
}
