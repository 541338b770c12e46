/*
 * Code-behind for the session browser view. It sets the view's language to the current culture. It
 * also passes the chosen data-source tab to the view model.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for SessionBrowserView.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    partial class SessionBrowserView
    {
        #region Constructors
        public SessionBrowserView()
        {
            
            InitializeComponent();

            // This runs after InitializeComponent, so the culture applies to the loaded content.
            ConfigureLanguage();
           
        }

        private void ConfigureLanguage()
        {
            // WPF formats bound values with the element's Language, which stays en-US unless set,
            // so this makes dates and numbers follow the user's culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
        }
        #endregion

        #region Event Handlers
        
        private void HandleDataSourcesTabControlSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The selection is read from the tab control itself, so a missing view model or a
            // non-TabItem selection is ignored.
            var selectedTabItem = DataSourcesTabControl.SelectedItem as TabItem;
            var viewModel = ViewModel;
            if (viewModel != null && selectedTabItem != null)
            {
                // Each tab's Tag must hold an ActiveDataSourceType value, or the cast throws.
                viewModel.ActiveDataSourceType = (ActiveDataSourceType)selectedTabItem.Tag;
            }
        }

        /// <summary>
        /// This is null when the DataContext is not a SessionBrowserViewModel.
        /// </summary>
        private SessionBrowserViewModel ViewModel { get { return DataContext as SessionBrowserViewModel; } }
        
        #endregion //Event Handlers
    }
}
