/*
 * Window for editing server connections that hides itself instead of closing, so the same instance
 * can be shown again.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Api.Presentation.Windows;

[ExcludeFromCodeCoverage]
public partial class ELBETIAServerConnectionEditorView : Window, IWindow
{
    public ELBETIAServerConnectionEditorView()
    {
        InitializeComponent();
        Closing += HandleClosing;
    }

    private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Cancelling the close keeps the window alive; ClosedAction still notifies the owner.
        e.Cancel = true;
        this.Hide();
        ClosedAction?.Invoke();
    }

    public Action ClosedAction { get; set; }
    public Action LoadedAction { get; set; }
}
