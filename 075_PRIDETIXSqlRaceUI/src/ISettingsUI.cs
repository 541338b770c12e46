using System.Windows;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// One section of a settings dialog: its name and description in the section list, the view
    /// shown for it, whether its input is valid, and the save run when the dialog closes with OK.
    /// </summary>
    public interface ISettingsUI
    {
        string Name { get; }

        string Description { get; }

        FrameworkElement Content { get; }

        bool IsValid { get; }

        void SaveConfiguration();
    }
}
