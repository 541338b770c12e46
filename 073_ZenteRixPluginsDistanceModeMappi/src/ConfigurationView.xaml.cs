/*
 * XAML code-behind that sets an injected configuration view model as its data context and forwards
 * the host's selection changes to that view model.
 */
using System.Linq.Expressions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.AxisMapping;

namespace ZenteRix.Plugins.DistanceModeMapping;

public partial class ConfigurationView : XAxisMappingConfigurationViewBase, IConfigurationView
{
    public ConfigurationView(IConfigurationViewModel viewModel)
    {
        this.InitializeComponent();

        this.DataContext = viewModel;
    }

    public IConfigurationViewModel? ViewModel => this.DataContext as IConfigurationViewModel;

    public override void ChangeSelectionState(bool isSelected)
    {
        // The null-forgiving access throws if DataContext was replaced by something that is not an
        // IConfigurationViewModel.
        this.ViewModel!.IsSelected = isSelected;
    }
}
