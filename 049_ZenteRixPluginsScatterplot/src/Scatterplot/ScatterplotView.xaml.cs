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
        /// Code-behind for the scatterplot display; the presenter markup is empty, so any content
        /// comes from the presenter at run time.
        /// </summary>
        public ScatterplotView()
        {
            InitializeComponent();
        }


        public string Title { get; set; }
    }
}
