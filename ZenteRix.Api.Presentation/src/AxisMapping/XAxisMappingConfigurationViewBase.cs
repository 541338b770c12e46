using System.Windows.Controls;
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Api.Presentation.AxisMapping
{
    /// <summary>
    /// Base of the settings views of x-axis mappings (a XAML root).
    /// </summary>
    public abstract class XAxisMappingConfigurationViewBase : UserControl, IXAxisMappingConfigurationView
    {
        public abstract void ChangeSelectionState(bool isSelected);
    }
}
