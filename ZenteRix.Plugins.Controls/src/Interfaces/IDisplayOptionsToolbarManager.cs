namespace ZenteRix.Plugins.Controls.Interfaces
{
    /// <summary>
    /// The display options of the toolbar (they act on the active display).
    /// </summary>
    public interface IDisplayOptionsToolbarManager
    {
        /// <summary>
        /// Adds the display options to the toolbar, once the display plug-ins are initialised; later calls add nothing.
        /// </summary>
        void Initialise();
    }
}
