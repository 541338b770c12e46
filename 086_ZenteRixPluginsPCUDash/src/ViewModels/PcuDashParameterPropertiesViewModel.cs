/*
 * Narrows the base selected-parameter property view model for this display's property grid. It
 * adds a Color property and hides FilterFrequency and FilterType from browsing. It re-declares
 * Name as a read-only entry in the details category with localized labels. The re-declared members
 * still return the base values.
 */
using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
    internal sealed class PcuDashParameterPropertiesViewModel : SelectedParameterPropertiesViewModel
    {
        public PcuDashParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
            : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService) {}

        [Browsable(false)]
        public System.Drawing.Color Color { get; set; }

        /// <summary>
        /// The new keyword only hides the base member, so code that holds the object as the base
        /// type still sees the base property and its attributes.
        /// </summary>
        [Browsable(false)]
        public new double FilterFrequency => base.FilterFrequency;

        [Browsable(false)]
        public new FilterType FilterType => base.FilterType;

        [ZenteRix.Api.Presentation.LocalizedCategory("PropertyCategoryDetails", typeof(ZenteRix.Platform.Presentation.Wpf.Properties.PresentationResources))]
        [ZenteRix.Api.Presentation.LocalizedDisplayName("PropertyNameName", typeof(ZenteRix.Platform.Presentation.Wpf.Properties.PresentationResources))]
        [ZenteRix.Api.Presentation.LocalizedDescription("PropertyDescriptionName", typeof(ZenteRix.Platform.Presentation.Wpf.Properties.PresentationResources))]
        [ReadOnly(true)]
        public new string Name => base.Name;
    }
}
