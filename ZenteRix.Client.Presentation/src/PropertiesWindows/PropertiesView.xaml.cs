using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Client.Presentation.PropertiesWindows
{
    /// <summary>
    /// The tool window view of the display properties and of the selected parameters' properties: a list of
    /// <see cref="PropertyItem"/>s.
    /// </summary>
    public partial class PropertiesView : IView, IDisplayPropertiesView, ISelectedParameterPropertiesContainerView
    {
        public PropertiesView()
        {
            InitializeComponent();
        }
    }
}
