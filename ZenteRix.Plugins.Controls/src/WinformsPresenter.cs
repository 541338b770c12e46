using System.Windows.Forms.Integration;

namespace ZenteRix.Plugins.Controls
{
    /// <summary>
    /// Hosts a display's Windows Forms control in its WPF view (the host the displays' XAML names).
    /// </summary>
    public class WinformsPresenter : WindowsFormsHost
    {
    }
}
