using System.ComponentModel;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// View model of the constants editor window.
    /// </summary>
    internal interface IConstantEditorViewModel : INotifyPropertyChanged, IWindowLayout
    {
    }
}
