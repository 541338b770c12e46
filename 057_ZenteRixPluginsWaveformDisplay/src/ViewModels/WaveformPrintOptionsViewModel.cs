/*
 * Exposes four waveform printing options as bindable properties. Each one is backed by a
 * configuration setting in the printing category and the waveform print subcategory. Getters read
 * the setting's Value. Setters pass that Value by reference to the base class's SetProperty, so
 * the setting object itself is written. CreateConfigurationSetting hands these same setting
 * instances to the base class, together with the configuration name "waveform print".
 */
using System.Collections.Generic;

using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Platform.Presentation.Wpf.Configuration.Settings;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Plugins.WaveformDisplay.Properties;

using Dock = System.Windows.Controls.Dock;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal class WaveformPrintOptionsViewModel : ConfigurationOptionsViewModel
    {
        /// <summary>
        /// Boolean option for showing the legend on prints; like the other boolean options, it is
        /// created without an explicit default value.
        /// </summary>
        private readonly BooleanConfigurationSetting isLegendVisible = new BooleanConfigurationSetting(
            PresentationResources.PrintingCategoryName,
            Resources.WaveformPrintOptionsSubCategory,
            Resources.WaveformPrintOptionShowLegend);

        private readonly BooleanConfigurationSetting isSessionDetailsPanelVisible = new BooleanConfigurationSetting(
            PresentationResources.PrintingCategoryName,
            Resources.WaveformPrintOptionsSubCategory,
            Resources.WaveformPrintOptionShowSessionDetails);

        /// <summary>
        /// Dock position of the session details panel, which defaults to Dock.Bottom when no stored
        /// value overrides it.
        /// </summary>
        private readonly EnumConfigurationSetting<Dock> sessionDetailsPanelLocation = new EnumConfigurationSetting<Dock>(
            PresentationResources.PrintingCategoryName,
            Resources.WaveformPrintOptionsSubCategory,
            Resources.WaveformPrintOptionsSessionDetailsPanelLocation,
            Dock.Bottom);

        private readonly BooleanConfigurationSetting showHiddenParameters = new BooleanConfigurationSetting(
            PresentationResources.PrintingCategoryName,
            Resources.WaveformPrintOptionsSubCategory,
            Resources.WaveformPrintOptionsShowHiddenParameters);

        public WaveformPrintOptionsViewModel(IConfigurationService configurationService, ILogger logger) : base(configurationService, logger)
        {
        }

        public bool IsLegendVisible
        {
            get { return this.isLegendVisible.Value; }
            // Value is passed by reference, so it must stay a field on the setting; SetProperty
            // writes the setting directly and keeps no separate copy on this view model.
            set { this.SetProperty(ref isLegendVisible.Value, value); }
        }

        public bool IsSessionDetailsPanelVisible
        {
            get { return this.isSessionDetailsPanelVisible.Value; }
            set { this.SetProperty(ref isSessionDetailsPanelVisible.Value, value); }
        }

        public Dock SessionDetailsPanelLocation
        {
            get { return this.sessionDetailsPanelLocation.Value; }
            set { this.SetProperty(ref sessionDetailsPanelLocation.Value, value); }
        }

        public bool ShowHiddenParameters
        {
            get { return this.showHiddenParameters.Value; }
            set { this.SetProperty(ref showHiddenParameters.Value, value); }
        }

        protected override IEnumerable<ConfigurationSetting> CreateConfigurationSetting()
        {
            // Returns the same setting instances that the properties read and write, so whatever
            // the base class loads or saves through these objects is what the properties expose.
            return new ConfigurationSetting[]
            {
                this.isLegendVisible,
                this.isSessionDetailsPanelVisible,
                this.sessionDetailsPanelLocation,
                this.showHiddenParameters,
            };
        }

        /// <summary>
        /// Fixed name given to the base class for this group of settings.
        /// </summary>
        protected override string ConfigurationName { get; } = "waveform print";
    }
}
