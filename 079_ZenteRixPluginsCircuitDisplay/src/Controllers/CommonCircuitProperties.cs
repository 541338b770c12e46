/*
 * A plain value type that bundles the shared circuit display settings: refresh rate, rotation,
 * colour bar choice, sector and segment visibility, axis mapping and the related view models.
 * Because it is a struct, assigning it copies every field. The reference-typed fields still point
 * to the same objects after a copy, so changing a view model or the parameter collection through
 * one copy shows in all of them.
 */
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;

namespace ZenteRix.Plugins.CircuitDisplay.Controllers
{
    internal struct CommonCircuitProperties
    {
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz;
        public CircuitData CircuitData;
        public string CircuitFile;
        /// <summary>
        /// Held as a double here, while ICircuitConfigurationService exposes rotation as an int.
        /// </summary>
        public double CircuitRotationAngle;
        public CircuitViewModel CircuitViewModel;
        public IColorBarControlViewModel ColorBarControlViewModel;
        public bool IsAuto;
        /// <summary>
        /// This is a shared reference, so copies of the struct all edit the same collection.
        /// </summary>
        public DeferredNotificationObservableCollection<ParameterViewModel> Parameters;
        public SectorsViewModel SectorsViewModel;
        public bool SectorsVisible;
        public SegmentsViewModel SegmentsViewModel;
        public bool SegmentsVisible;
        public string SelectedColorBarName;
        public bool UseGlobalCircuitDefinition;
        public IXAxisMappingInstance XAxisMappingInstance;
        /// <summary>
        /// This only carries the visibility flag, because the struct has no field for the error
        /// text itself.
        /// </summary>
        public bool XAxisMappingInstanceErrorVisible;
    }
}
