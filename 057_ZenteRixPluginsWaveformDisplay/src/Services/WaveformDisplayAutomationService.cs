/*
 * Exposes the waveform display's legend parameters to automation clients: each legend entry from
 * the view model becomes a WaveformDisplayParameter whose values are parsed from its strings.
 */
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Services
{
    internal class WaveformDisplayAutomationService : IWaveformDisplayService, IAutomationService
    {
        private readonly IWaveformDisplayViewModel viewModel;

		public WaveformDisplayAutomationService(IWaveformDisplayViewModel viewModel)
		{
		    this.viewModel = viewModel;
        }

        public WaveformDisplayParameter[] GetWaveformDisplayParameters(ObjectId displayId)
        {
            // Each call builds new arrays from the view model's current legend, keeping the order
            // of StringValues in Values.
            return viewModel.GetLegendParameters().Select(p => new WaveformDisplayParameter
            {
                Identifier = p.Name,
                Units = p.Unit,
                Values = p.StringValues.Select(Value.CreateFromString).ToArray()
            }).ToArray();
        }
    }
}
