using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Presentation.Dialogs
{
    /// <summary>
    /// The program's standard dialogs.
    /// </summary>
    public interface IDialogProvider
    {
        void ShowErrorMessageBox(string message);

        void ShowErrorMessageBox(string message, string title);

        /// <summary>
        /// With no <paramref name="owner"/>, the box is owned by the main window when <paramref name="setOwned"/> is true.
        /// </summary>
        void ShowErrorMessageBox(string message, string title, System.Windows.Window owner, bool setOwned);

        /// <summary>
        /// As the four-argument form, owned by the main window when <paramref name="owner"/> is null.
        /// </summary>
        void ShowErrorMessageBox(string message, string title, System.Windows.Window owner) => ShowErrorMessageBox(message, title, owner, true);

        /// <summary>
        /// As the four-argument form, under the program's title (the main window's).
        /// </summary>
        void ShowErrorMessageBox(string message, System.Windows.Window owner, bool setOwned) =>
            ShowErrorMessageBox(message, System.Windows.Application.Current?.MainWindow?.Title ?? string.Empty, owner, setOwned);

        DialogResult ShowYesNoMessageBox(string message);

        DialogResult ShowYesNoMessageBox(string message, string title);

        void ShowOkMessageBox(string message, string title);

        /// <summary>
        /// As the two-argument form, with the main window's title.
        /// </summary>
        void ShowOkMessageBox(string message) => ShowOkMessageBox(message, System.Windows.Application.Current?.MainWindow?.Title ?? string.Empty);

        /// <summary>
        /// The file chosen, or an empty string when the user cancels.
        /// </summary>
        string ShowOpenFileDialog(string filter) => ShowOpenFileDialog(filter, null) ?? string.Empty;

        /// <summary>
        /// The file chosen, or null when the user cancels.
        /// </summary>
        string ShowOpenFileDialog(string filter, string initialDirectory);

        /// <summary>
        /// The file chosen, or null when the user cancels.
        /// </summary>
        string ShowSaveFileDialog(string filter);

        /// <summary>
        /// The files the user picked; empty when cancelled.
        /// </summary>
        string[] ShowOpenMultiFileDialog(string filter, string initialPath);

        string ShowSaveFileDialog(string filter, string initialDirectory, string fileName);

        /// <summary>
        /// The file chosen in <paramref name="initialDirectory"/> or elsewhere, or null when the user cancels.
        /// </summary>
        string ShowSaveFileDialog(string filter, string initialDirectory) => ShowSaveFileDialog(filter, initialDirectory, null);

        /// <summary>
        /// The folder chosen, starting in <paramref name="selectedPath"/> (under <paramref name="rootFolder"/> when given), or
        /// an empty string when the user cancels. The folder dialog always lets the user make a new folder, so
        /// <paramref name="showNewFolderButton"/> changes nothing.
        /// </summary>
        string ShowFolderBrowserDialog(string selectedPath = null, string description = null, string rootFolder = null, bool showNewFolderButton = false)
        {
            var dialog = new Microsoft.Win32.OpenFolderDialog
            {
                InitialDirectory = selectedPath ?? string.Empty,
                RootDirectory = rootFolder ?? string.Empty,
                Title = description ?? string.Empty
            };
            return dialog.ShowDialog(System.Windows.Application.Current?.MainWindow) == true ? dialog.FolderName : string.Empty;
        }

        /// <summary>
        /// Shows the message in a window with a button named <paramref name="actionButtonName"/> that runs
        /// <paramref name="action"/> and a close button; <paramref name="closeAction"/> runs whenever the window closes. Modal
        /// windows return once closed; the window is returned so that its text can be replaced and its closing followed.
        /// </summary>
        Windows.IWindow ShowManualMessageBox(string message, System.Action action, string actionButtonName, System.Action closeAction,
            string title, bool modal)
        {
            var window = new ManualMessageWindow(message, action, actionButtonName, closeAction, title);
            if (modal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }

            return window;
        }

        /// <summary>
        /// As the six-argument form: no close action, the program's title, not modal.
        /// </summary>
        Windows.IWindow ShowManualMessageBox(string message, System.Action action, string actionButtonName) =>
            ShowManualMessageBox(message, action, actionButtonName, null, null, false);

        /// <summary>
        /// Replaces the text of a window that <see cref="ShowManualMessageBox(string, System.Action, string)"/> showed.
        /// </summary>
        void UpdateManualMessageContent(Windows.IWindow window, string message)
        {
            if (window is ManualMessageWindow manualMessageWindow)
            {
                manualMessageWindow.Message = message;
            }
        }

        /// <summary>
        /// The display name of the set chosen, or an empty string when the user cancels. Sets without sessions
        /// are offered only when <paramref name="allowEmptySets"/> is true.
        /// </summary>
        string ShowSetSelectionDialog(IEnumerable<ICompositeSessionContainerController> sets, ICompositeSessionContainerController selectedSet,
            bool allowEmptySets, string text, string title);

        /// <summary>
        /// Asks for a folder of session files (its name, whether associates are read) and indexes it; owned by
        /// <paramref name="owner"/> when given.
        /// </summary>
        void ShowIndexingFolderDialog(Windows.IWindow owner);

        /// <summary>
        /// Shows the indexed folder's path and lets the user rename it.
        /// </summary>
        void ShowIndexingFolderProperties(ZenteRix.Api.Data.DataSource.IFolderDataSource folderDataSource, Windows.IWindow owner);

        /// <summary>
        /// The indexed folder's properties; with no indexed folder, asks to index the folder at the path (filled in).
        /// </summary>
        void ShowIndexingFolderProperties(ZenteRix.Api.Data.DataSource.IFolderDataSource folderDataSource, string folderPath);

        /// <summary>
        /// Shows the user's database connections, where they can be added, edited and removed.
        /// </summary>
        void ShowDatabaseConnectionManagerDialog(Windows.IWindow owner);

        /// <summary>
        /// Shows the program's data service connections, where they can be added, edited and removed.
        /// </summary>
        void ShowServiceConnectionManagerDialog(Windows.IWindow owner);
    }
}
