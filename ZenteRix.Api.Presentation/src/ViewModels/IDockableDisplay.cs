using System;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A display that can ask for the docking area to be shown.
    /// </summary>
    public interface IDockableDisplay
    {
        event EventHandler ShowDockingAreaEvent;
    }
}
