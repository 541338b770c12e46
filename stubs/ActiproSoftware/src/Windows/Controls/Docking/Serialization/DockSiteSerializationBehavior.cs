// Stand-in for ActiproSoftware.Windows.Controls.Docking.Serialization.DockSiteSerializationBehavior (Actipro WPF controls): which windows a saved layout holds.
namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public enum DockSiteSerializationBehavior
    {
        All,
        ToolWindowsOnly
    }
}
