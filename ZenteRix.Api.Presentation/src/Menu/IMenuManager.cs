using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Presentation.Menu
{
    /// <summary>
    /// The main menu built from the registered items.
    /// </summary>
    public interface IMenuManager
    {
        /// <summary>
        /// Raised after the menu has been rebuilt.
        /// </summary>
        event EventHandler MenuUpdated;

        IReadOnlyList<IMenuItemViewModel> MenuItems { get; }

        /// <summary>
        /// The item at the path of names, or null when there is none.
        /// </summary>
        IMenuItemViewModel FindMenuItemFromPath(params string[] path);

        /// <summary>
        /// Enables or disables the registered item at the path; a path with no registered item is passed over.
        /// </summary>
        void SetIsEnabled(bool isEnabled, params string[] path);

        /// <summary>
        /// Ticks or unticks the registered item at the path; a path with no registered item is passed over.
        /// </summary>
        void SetIsChecked(bool isChecked, params string[] path);
    }
}
