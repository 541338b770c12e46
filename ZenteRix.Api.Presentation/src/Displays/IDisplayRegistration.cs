using System;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// A display type registered by a plug-in: its name and the types of its view and view model.
    /// </summary>
    public interface IDisplayRegistration
    {
        string DisplayType { get; }

        Type ViewType { get; }

        Type ViewModelType { get; }
    }
}
