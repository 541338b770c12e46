/*
 * Print options page holding one boolean setting: whether hidden plots are printed. The setting is
 * filed under the printing category and a scatterplot subcategory. CreateConfigurationSetting
 * hands it to the base class along with the configuration name below.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Platform.Presentation.Wpf.Configuration.Settings;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using System.Collections.Generic;
using ZenteRix.Plugins.Scatterplot.Properties;

namespace ZenteRix.Plugins.Scatterplot.ViewModels
{
    internal class ScatterplotPrintOptionsViewModel : ConfigurationOptionsViewModel
    {
        private readonly BooleanConfigurationSetting showHiddenPlots = new BooleanConfigurationSetting(
            PresentationResources.PrintingCategoryName, 
            Resources.ScatterplotPrintOptionsSubCategory,
            Resources.ScatterplotPrintOptionsShowHiddenPlots);

        public ScatterplotPrintOptionsViewModel(IConfigurationService configurationService, ILogger logger) : base(configurationService, logger) { }

        protected override string ConfigurationName { get; } = "scatterplot print";

        public bool ShowHiddenPlots
        {
            get => showHiddenPlots.Value;
            // The setting's Value is passed by ref, so SetProperty writes straight into the
            // setting object and raises change notification.
            set => SetProperty(ref showHiddenPlots.Value, value);
        }

        protected override IEnumerable<ConfigurationSetting> CreateConfigurationSetting()
        {
            return new[] { showHiddenPlots };
        }
    }
}
