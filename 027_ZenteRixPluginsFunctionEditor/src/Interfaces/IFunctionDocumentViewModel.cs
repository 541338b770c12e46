/*
 * View model for one open function document: its text, title, active and dirty state, the
 * definition controller it edits and its syntax editor control.
 */
using System;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionDocumentViewModel : IDisposable, INotifyPropertyChanged
    {
        string FunctionText { get; set; }
        Guid InstanceIdentifier { get; }
        bool IsActive { get; set; }
        bool IsDirty { get; set; }
        string Title { get; set; }

        IFunctionDefinitionController FunctionDefinition { get; }
        ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor Editor { get; set; }
        bool WindowClosing();
    }
}
