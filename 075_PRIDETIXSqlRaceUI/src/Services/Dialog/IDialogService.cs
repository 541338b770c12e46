namespace PRIDETIX.SqlRace.UI.Services.Dialog
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Windows;

    /// <summary>
    /// IDialog service provides dialogs for user interaction and display messages and exceptions.
    /// </summary>
    [InheritedExport]
    public interface IDialogService
    {
        /// <summary>
        /// Gets a collection of framework elements.
        /// </summary>
        ReadOnlyCollection<FrameworkElement> Views { get; }

        /// <summary>
        /// Add a mapping between the view model and view.
        /// </summary>
        /// <param name="viewModelType">The view model type</param>
        /// <param name="viewType">The view type</param>
        void AddViewModelMappingMapping(Type viewModelType, Type viewType);
        /// <summary>
        /// Adds a view to the Views collection so an owner window can later be found for dialogs.
        /// </summary>
        void Register(FrameworkElement view);
        /// <summary>
        /// Removes a view that Register added, for example when its window closes.
        /// </summary>
        void Unregister(FrameworkElement view);

        /// <summary>
        /// Shows the dialog window of the specified type with the given owner view model and provides the context view model.
        /// </summary>
        /// <typeparam name="T">The dialog window type</typeparam>
        /// <param name="ownerViewModel">The owner view model</param>
        /// <param name="viewModel">The context view model</param>
        /// <returns><see langword="true"/> if success, <see langword="false"/> if cancel, <see langword="null"/> otherwise</returns>
        bool? ShowDialog<T>(object ownerViewModel, object viewModel) where T : Window;
        /// <summary>
        /// Error is the default image, so callers passing only a message get an error dialog.
        /// </summary>
        DialogResponse ShowException(string message, DialogImage image = DialogImage.Error);
        /// <summary>
        /// The button set decides which DialogResponse values the user can return.
        /// </summary>
        DialogResponse ShowMessage(string message, string caption, DialogButton button, DialogImage image);
        /// <summary>
        /// Returns an array because the picker may allow several files to be selected.
        /// </summary>
        string[] ShowOpenFileDialog(string caption, string filter);
    }
}
