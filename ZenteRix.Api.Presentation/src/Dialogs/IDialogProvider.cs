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

        DialogResult ShowYesNoMessageBox(string message);

        DialogResult ShowYesNoMessageBox(string message, string title);

        void ShowOkMessageBox(string message, string title);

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
        /// The display name of the set chosen, or an empty string when the user cancels. Sets without sessions
        /// are offered only when <paramref name="allowEmptySets"/> is true.
        /// </summary>
        string ShowSetSelectionDialog(IEnumerable<ICompositeSessionContainerController> sets, ICompositeSessionContainerController selectedSet,
            bool allowEmptySets, string text, string title);
    }
}
