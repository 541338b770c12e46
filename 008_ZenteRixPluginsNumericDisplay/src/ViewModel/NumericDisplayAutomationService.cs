/*
 * Exposes the bound view model's display parameters to the automation API by mapping each
 * ParameterDisplayItem to a NumericDisplayParameter DTO.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Plugins.NumericDisplay.Interfaces;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;
using System.Linq;

namespace ZenteRix.Plugins.NumericDisplay.ViewModel
{
    internal class NumericDisplayAutomationService : INumericDisplayService
    {
        private readonly INumericDisplayViewModel viewModel;

        public NumericDisplayAutomationService(INumericDisplayViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public NumericDisplayParameter[] GetNumericDisplayParameters(ObjectId displayId)
        {
            // Returns the parameters of the view model given to the constructor, in the order
            // GetDisplayParameters yields them.
            return viewModel.GetDisplayParameters()
                .Select(d => d.ToDto())
                .ToArray();
        }
    }

    internal static class NumericDisplayAutomationServiceExtensions
    {
        public static NumericDisplayParameter ToDto(this ParameterDisplayItem displayParameter)
        {
            // The parent instance identifier is converted to ObjectId by an explicit cast; the
            // sample value, formatted value and display units are copied unchanged.
            return new NumericDisplayParameter
            {
                InstanceIdentifier = (ObjectId)displayParameter.ParentInstanceIdentifier,
                Identifier = displayParameter.Identifier,
                Value = displayParameter.SampleValue,
                FormattedValue = displayParameter.FormattedValue,
                Units = displayParameter.DisplayUnits
            };
        }
    }
}
