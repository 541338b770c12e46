using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Plugins.F1Timeline.ViewModel;

namespace ZenteRix.Plugins.F1Timeline.View
{
    /// <summary>
    /// Interaction logic for F1TimelineView.xaml
    /// </summary>
    internal partial class F1TimelineView : IF1TimelineView
    {
        /// <summary>
        /// Initializes a new instance of the F1TimelineView class.
        /// </summary>
        public F1TimelineView()
        {
            InitializeComponent();
            // Registers this view's FindResource so the marker template selector can resolve
            // templates by key from this view's resources.
            TimelineResourceProvider.AddResourceResolver(FindResource);
        }

        #region IView Members

        /// <summary>
        /// Explicit implementation that forwards the platform's IView DataContext to the WPF
        /// DataContext.
        /// </summary>
        object ZenteRix.Api.Presentation.Views.IView.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// data template selector for selecting template for marker lines.
    /// </summary>
    internal class MarkerTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets the template based on passed item.
        /// </summary>
        /// <param name="item">The item for which template has to be returned.</param>
        /// <param name="container">Dependency object.</param>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Lap markers are checked first; any item that is neither a lap marker nor a separator
            // gets the plain template.
            if (item is LapMarkerViewModel)
            {
                return TimelineResourceProvider.FindTimelineResource("LapTemplate") as DataTemplate;
            }
            else
            {
                if (item is MarkerSeparatorViewModel)
                {
                    return TimelineResourceProvider.FindTimelineResource("SeparatorTemplate") as DataTemplate;
                }
                else
                    return TimelineResourceProvider.FindTimelineResource("PlainTemplate") as DataTemplate;
            }
        }
    }
}
