/*
 * Dialog for saving a filter favourite that takes its view model in the constructor and meets
 * IWindow through settable ClosedAction and LoadedAction callbacks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for SaveFilterFavouriteMessageDialogView.xaml
    /// </summary>
    internal partial class SaveFilterFavouriteDialogView : IWindow
    {
        public SaveFilterFavouriteDialogView(SaveFilterFavouriteDialogViewModel vm)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against the given view
            // model.
            DataContext = vm;
        }
        
        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }
    }
}
