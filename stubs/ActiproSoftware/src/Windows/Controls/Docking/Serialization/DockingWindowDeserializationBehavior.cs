// Stand-in for ActiproSoftware.Windows.Controls.Docking.Serialization.DockingWindowDeserializationBehavior (Actipro WPF controls): what loading a layout does with a window that is not registered yet.
namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public enum DockingWindowDeserializationBehavior
    {
        /// <summary>The window's place is dropped.</summary>
        Discard,

        /// <summary>The window's place is kept and used when a window with its serialization id first opens.</summary>
        LazyLoad
    }
}
