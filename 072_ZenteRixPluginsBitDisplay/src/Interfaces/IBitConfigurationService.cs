using System;
using System.Collections.Generic;
using System.Windows.Media;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.BitDisplay.Models;

namespace ZenteRix.Plugins.BitDisplay.Interfaces
{
    interface IBitConfigurationService
    {
        /// <summary>
        /// Raised after a bit configuration has been saved, so listeners can reload what they show.
        /// </summary>
        event EventHandler BitConfigurationSaved;

        /// <summary>
        /// Converts to file color.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns></returns>
        string ConvertToFileColor(SolidColorBrush color);

        /// <summary>
        /// Gets the bit configuration file location.
        /// </summary>
        /// <returns></returns>
        string GetBitConfigurationFilePath();

        /// <summary>
        /// Gets the bit options value.
        /// </summary>
        /// <param name="parameterModel">The parameter model.</param>
        /// <param name="usingBitConfig">if set to <c>true</c> [using bit config].</param>
        /// <returns></returns>
        ParameterConfiguration GetBitOptionsValue(IParameterController parameterModel, out bool usingBitConfig);

        /// <summary>
        /// Refreshes all bit configuration items.
        /// </summary>
        void RefreshBitConfigurations();

        /// <summary>
        /// Sets the bit configuration file location.
        /// </summary>
        /// <param name="bitConfigurationFolderLocation">The bit configuration file location.</param>
        void SetBitConfigurationFilePath(string bitConfigurationFolderLocation);

        /// <summary>
        /// Sets the bit configuration for the controller.
        /// </summary>
        /// <param name="parameterController">The parameter controller.</param>
        /// <param name="parameterConfiguration">The parameter configuration.</param>
        void SetBitOptionsValue(IParameterController parameterController, ParameterConfiguration parameterConfiguration);

        /// <summary>
        /// Writes a controllers bit configuration to config file.
        /// </summary>
        /// <param name="parameterControllers">The parameter controllers.</param>
        void WriteBitConfigToConfigFile(IEnumerable<IParameterController> parameterControllers);
    }
}
