/*
 * View model for the main editor window, exposing the active document identity, keyboard focus
 * state and the dock-site manager, with window layout support.
 */
using System;
using System.ComponentModel;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionEditorViewModel : IDisposable, INotifyPropertyChanged, IWindowLayout, IKeyHandlingSupported
    {   
        string ActiveDocumentIdentity { get; set; }
        new bool HasKeyboardFocus { get; set; }
        IFunctionDockSiteManager FunctionDockSiteManager { get; }
    }
}
