/*
 * Settings shared by the editor's tool windows: default docking side, dock group, auto-hide,
 * identity, title and attach flag, plus change notification and disposal.
 */
using ActiproSoftware.Windows.Controls;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionEditorToolWindowViewModel : System.IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        Side DefaultDock { get; set; }
        string DockGroup { get; set; }
        bool IsInitiallyAutoHidden { get; set; }
        string Identity { get; set; }
        string Title { get; set; }
        bool Attach { get; set; }
    }
}
