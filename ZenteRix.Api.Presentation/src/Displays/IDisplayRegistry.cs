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
        /// The toolbar button that opens a display of the type.
        /// </summary>
        void RegisterToolbar(string displayType, string name, string description, string iconUri, bool isHidden);

        void RegisterDisplayProperties<TPropertiesViewModel>(string displayType);

        void RegisterParameterProperties<TPropertiesViewModel>(string displayType);

        IDisplayRegistration GetRegistration(string displayType);

        IEnumerable<IDisplayRegistration> GetAllRegistrations();
    }
}
