namespace ZenteRix.Plugins.Recorders.Interfaces
{
    using System;
    using ZenteRix.Api.Presentation.Windows;

    /// <summary>
    /// The window that edits the car and unit definitions of the Ethernet recorders.
    /// </summary>
    public interface IUnitDefinitionConfigurationWindow : IWindow
    {
        Action? ClosedAction { get; set; }

        Action? LoadedAction { get; set; }
    }
}
