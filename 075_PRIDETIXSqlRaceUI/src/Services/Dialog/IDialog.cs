namespace PRIDETIX.SqlRace.UI.Services.Dialog
{
    /// <summary>
    /// Wrapper for the Window.Close() and Window.ShowDialog() methods.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Opens the window and returns only when the newly opened window is closed.
        /// </summary>
        /// <returns>Returns the value of the System.Windows.Window.DialogResult property.</returns>
        bool? ShowDialog();

        /// <summary>
        /// Manually closes a System.Windows.Window.
        /// </summary>
        void Close();
    }
}
