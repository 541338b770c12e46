using System.Collections.Generic;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The display types that plug-ins register, each with its view, view model, menu entry, toolbar button
    /// and properties view models.
    /// </summary>
    public interface IDisplayRegistry
    {
        void Register<TView, TViewModel>(string displayType);

        /// <summary>
        /// The "Displays" menu entry that opens a display of the type.
        /// </summary>
        void RegisterMenu(string displayType, string name, string description, string iconUri);

        /// <summary>
        /// The toolbar button that opens a display of the type; a button that is not visible is not put on the toolbar.
        /// </summary>
        void RegisterToolbar(string displayType, string name, string description, string iconUri, bool visible);

        void RegisterDisplayProperties<TPropertiesViewModel>(string displayType);

        void RegisterParameterProperties<TPropertiesViewModel>(string displayType);

        /// <summary>
        /// Records what the display type can take part in; its registration reports it.
        /// </summary>
        void RegisterCapabilities(string displayType, DisplayCapabilities capabilities);

        IDisplayRegistration GetRegistration(string displayType);

        IEnumerable<IDisplayRegistration> GetAllRegistrations();
    }
}
