namespace ZenteRix.Api.Presentation.Windows
{
    /// <summary>
    /// Keeps a window's layout in the user's configuration under a settings name: <see cref="RegisterWindow"/>
    /// names the window, <see cref="LoadLayout"/> puts back the layout last kept under that name, and the layout
    /// is written back when the configuration is saved.
    /// </summary>
    public interface IWindowLayoutSerializer
    {
        void RegisterWindow(IWindowLayout window, string settingsName);

        void LoadLayout(IWindowLayout window);

        /// <summary>
        /// Writes the registered window's current layout under its name (and saves when asked).
        /// </summary>
        void SaveLayout(IWindowLayout window, bool saveChanges = false);
    }
}
