/*
 * Declares write-only properties through which a circuit display receives its data, view models
 * and display state. Since there are no getters, callers push values in but cannot read them back
 * through this interface. Beyond the fields in CommonCircuitProperties, it adds distance,
 * parameter-value, live-mode, size and axis-mapping error-text inputs.
 */
using ZenteRix.Plugins.Circuit.Common;
using System.Windows;
using ZenteRix.Plugins.CircuitDisplay.ViewModels;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace ZenteRix.Plugins.CircuitDisplay.Interfaces
{
    interface ICircuitProperties
    {
        CircuitData CircuitData { set; }
        string CircuitFile { set; }
        CircuitViewModel CircuitViewModel { set; }
        IColorBarControlViewModel ColorBarControlViewModel { set; }
        string DistanceValue { set; }
        bool DistanceVisible { set; }
        bool IsAuto { set; }
        bool IsLive { set; }
        string ParameterValue { set; }
        SectorsViewModel SectorsViewModel { set; }
        SegmentsViewModel SegmentsViewModel { set; }
        string SelectedColorBarName { set; }
        /// <summary>
        /// This is the System.Windows.Size struct, which holds Width and Height as doubles.
        /// </summary>
        Size Size { set; }
        IXAxisMappingInstance XAxisMappingInstance { set; }
        string XAxisMappingInstanceErrorText { set; }
        bool XAxisMappingInstanceErrorVisible { set; }
    }
}
