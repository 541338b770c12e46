using System.Collections.Generic;
using ActiproSoftware.Windows;
using CDSimClient.Interop.Pcu;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.PCUDash.ViewModels;

namespace ZenteRix.Plugins.PCUDash.Models
{
    /// <summary>
    /// A value type, so assigning it copies the alignment and rate fields, while the collection and
    /// list fields still point to the same shared objects.
    /// </summary>
    internal struct CommonPcuDashProperties
    {
        /// <summary>
        /// Auto Refresh Rate defined in the configuration window
        /// </summary>
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz;

        /// <summary>
        /// Horizontal Alignment defined in the configuration window
        /// </summary>
        public AtlasHorizontalAlignment HorizontalAlignment;

        /// <summary>
        /// The RawFile that is currently in use
        /// </summary>
        public RawFileData RawFileData;

        /// <summary>
        /// List of available simulators
        /// </summary>
        public DeferrableObservableCollection<SimulatorDashViewModel> Simulators;
        
        /// <summary>
        /// Vertical Alignment defined on the configuration windoow
        /// </summary>
        public AtlasVerticalAlignment VerticalAlignment;

        /// <summary>
        /// Display name of the chosen simulator, used as the key for looking up raw files and
        /// simulator information.
        /// </summary>
        public string SelectedPcuDashDisplayName;

        /// <summary>
        /// Raw files that belong to the selected simulator.
        /// </summary>
        public IList<RawFileData> RawFileDataCollection;

        /// <summary>
        /// Every simulator description that can be selected.
        /// </summary>
        public IReadOnlyList<PcuDashInfo> PcuDashCollection;
    }
}
