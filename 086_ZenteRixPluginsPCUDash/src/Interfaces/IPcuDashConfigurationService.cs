using System.Windows;

namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    /// <summary>
    /// Reads and writes the add-on's persisted settings; the bus identifier is a ushort here, while
    /// its default is stored as the text "7", so the value has to be parsed when read.
    /// </summary>
    internal interface IPcuDashConfigurationService
    {
        /// <summary>
        /// Gets the path of the raw captured CAN result files
        /// </summary>
        /// <returns>The path string of the raw captured CAN result files</returns>
        string GetRawFilesPath();

        /// <summary>
        /// Sets the path of the raw captures CAN result files
        /// </summary>
        /// <param name="rawFilesPath">The path string of the raw captured CAN result files</param>
        void SetRawFilesPath(string rawFilesPath);

        /// <summary>
        /// Reads the option on whether to auto-map unambiguous CAN parameters in escan
        /// </summary>
        /// <returns>Whether to auto-map unambiguous CAN parameters</returns>
        bool GetAutoMappingCANParameters();

        /// <summary>
        /// Saves the option on whether to auto-map unambiguous CAN parameters
        /// </summary>
        /// <param name="autoMapping">Whether to auto-map unambiguous CAN parameters</param>
        void SetAutoMappingCANParameters(bool autoMapping);

        /// <summary>
        /// Gets the LED status parameter name to be used to simulated mRNI parameter LEDStatusAll
        /// </summary>
        /// <returns>The LED status parameter name</returns>
        string GetLedStatusParameterName();

        /// <summary>
        /// Sets the LED status parameter name
        /// </summary>
        /// <param name="ledStatusParameterName">The LED status parameter name</param>
        void SetLedStatusParameterName(string ledStatusParameterName);

        /// <summary>
        /// Gets the Can Bus identifier property configured on the pcu dash
        /// </summary>
        /// <returns>Can Bus identifier</returns>
        ushort GetCanBusIdentifier();

        /// <summary>
        /// Sets the Can Bus identifier property configured on the pcu dash
        /// </summary>
        /// <param name="canBusIdentifier">Can Bus identifier</param>
        void SetCanBusIdentifier(ushort canBusIdentifier);

        /// <summary>
        /// Register editor
        /// </summary>
        /// <typeparam name="TView">Type of the view</typeparam>
        /// <typeparam name="TViewModel">Type of the view model</typeparam>
        void RegisterEditor<TView, TViewModel>() 
            where TView : FrameworkElement 
            where TViewModel : class;
    }
}
