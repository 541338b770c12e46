using ZenteRix.Plugins.F1Timeline.EventArguments;
using System;

namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    /// <summary>
    /// A service that provides and configures the F1 Timeline with the users configuration settings
    /// via the F1 Configuration tool
    /// </summary>
    public interface ISessionDetailsDefaultsConfigurationService
    {
        /// <summary>
        /// Event triggerred when there are changes to the SessionDetailsDefaults setting
        /// </summary>
        event EventHandler<SessionDetailsDefaultsEventArgs> SessionDetailsDefaultsChanged;

        /// <summary>
        /// Event triggerred when there are changes to the SessionDetailsTooltipLimit setting
        /// </summary>
        event EventHandler<SessionMaxSelectedPropertiesEventArgs> SessionDetailsLimitMaxChanged;

        /// <summary>
        /// Defines whether the user configuration files for Session Details Defaults have been regietered
        /// </summary>
        bool IsDefaultsRegistered { get; set; }

        /// <summary>
        /// Defines maximum selectable properties 
        /// </summary>
        int MaxSelectedProperties { get; set; }

        /// <summary>
        /// Gets the user configuration setting for the Session Details Defaults settings
        /// </summary>
        string GetSessionDetailsDefaultsSetting();

        /// <summary>
        /// Gets the setting in tyhowConfig for sessionDetailsTooltipLimit
        /// </summary>
        /// <returns>Session Details Tooltip limit</returns>
        int GetSessionDetailsTooltipLimitSetting();

        /// <summary>
        /// Registers the settings files with the F1 Configuration tool to setup the 
        /// configuration settings that the user may set
        /// </summary>
        void RegisterDefaults();

        /// <summary>
        /// Writes the latest values of sessionDetailsDefaults setting 
        /// </summary>
        void WriteSessionDetailsSetting(string sessionDetailsDefaults);

        /// <summary>
        /// Writes the latest values of the sessionDetailsTooltipLimit setting
        /// </summary>
        void WriteMaxSelectedPropertiesSetting(int sessionDetailsLimitMax);
    }
}
