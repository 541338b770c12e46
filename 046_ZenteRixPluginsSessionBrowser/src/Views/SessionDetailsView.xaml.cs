/*
 * Code-behind for the session details view. It marks a grid row's property as being edited when
 * one of its cells enters edit mode.
 */
using System.Windows.Controls;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for SessionDetailsView.xaml
    /// </summary>
    public partial class SessionDetailsView
    {
        #region Constructors
        public SessionDetailsView()
        {
            InitializeComponent();
        }
        #endregion //Constructors

        #region Private Event Handlers

        /// <summary>
        /// The row's DataContext must be a PropertyViewModel, or the cast throws. IsEditing is only
        /// ever set to true here.
        /// </summary>
        private void DataGrid_OnPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            ((PropertyViewModel)e.Row.DataContext).IsEditing = true; 
        }
        #endregion


    }
}
