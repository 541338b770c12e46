using System.Windows;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    /// <summary>
    ///   Interaction logic for ScatterplotView.xaml
    /// </summary>
    internal partial class ScatterplotView : DisplayPresenter, IScatterplotView
    {

        /// <summary>
        /// Code-behind for the scatterplot display; the markup hosts the scene's renderer,
        /// interaction and cursor in a graphics control.
        /// </summary>
        public ScatterplotView()
        {
            InitializeComponent();
        }


        public string Title { get; set; }
    }
}
