using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Api;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, ISessionValidator, IAutomationRangeValueControl, IStatisticsSettings, IAutomationServiceProvider<IWaveformDisplayService>
    {
    }
}
