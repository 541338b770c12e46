// Stand-in for ActiproSoftware.Windows.Controls.Docking.ContextContentAlignment (Actipro WPF controls): where a tool window title bar places its content; the host sets 0.
namespace ActiproSoftware.Windows.Controls.Docking
{
    public enum ContextContentAlignment
    {
        Near = 0,
        Far = 1
    }
}
