using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Opens the display properties of the active display.
    /// </summary>
    public interface IDisplayPropertiesController
    {
        /// <summary>
        /// Shows the properties view registered under the name, at the given level.
        /// </summary>
        void ShowDisplayProperties(string displayPropertiesViewName, PropertyLevel propertyLevel);

        /// <summary>
        /// Shows the properties view registered under the name at the display level.
        /// </summary>
        void ShowDisplayProperties(string displayPropertiesViewName);

        /// <summary>
        /// The properties view model registered under the name.
        /// </summary>
        IDisplayPropertiesViewModel GetDisplayProperties(string displayPropertiesViewName);
    }
}
