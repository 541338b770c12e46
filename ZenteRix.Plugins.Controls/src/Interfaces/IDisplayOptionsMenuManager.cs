namespace ZenteRix.Plugins.Controls.Interfaces
{
    /// <summary>
    /// The display options of the main menu (they act on the active display).
    /// </summary>
    public interface IDisplayOptionsMenuManager
    {
        /// <summary>
        /// Adds the display options to the menu, once the display plug-ins are initialised; later calls add nothing.
        /// </summary>
        void Initialise();
    }
}
