using System;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// A display type registered by a plug-in: its name, the types of its view and view model, and its menu entry.
    /// </summary>
    public interface IDisplayRegistration
    {
        string DisplayType { get; }

        /// <summary>
        /// The name the display type shows to the user (its menu entry's name, else its type).
        /// </summary>
        string DisplayName { get; }

        Type ViewType { get; }

        Type ViewModelType { get; }

        DisplayCommandRegistration MenuRegistration { get; }

        DisplayCapabilities Capabilities { get; }
    }
}
