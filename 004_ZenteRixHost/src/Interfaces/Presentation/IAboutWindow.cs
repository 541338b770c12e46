using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Host.Interfaces.Presentation;

/// <summary>
/// The about box, registered under its resource name (Resources.AboutWindow); closing it hides it so that one instance is reused.
/// </summary>
public interface IAboutWindow : IWindow
{
}
