/*
 * Maps a session browser column to one of its column templates by testing the column's flags. It
 * is not a DataTemplateSelector; callers pass the column to GetTemplate directly.
 */
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Views.TemplateSelectors
{
    class SessionBrowserColumnItemTemplateProvider
    {
        #region Public Properties

        public DataTemplate ColorTemplate { get; set; }

        public DataTemplate IdentifierTemplate { get; set; }

        public DataTemplate PinnedTemplate { get; set; }

        public DataTemplate RecorderTemplate { get; set; }

        public DataTemplate DataSourceTemplate { get; set; }

        public DataTemplate StateTemplate { get; set; }

        public DataTemplate OverlayModeTemplate { get; set; }

        public DataTemplate PrimaryTemplate { get; set; }

        #endregion //Public Properties

        #region Public Methods
        /// <summary>
        /// A null column throws ArgumentNullException without a parameter name.
        /// </summary>
        public DataTemplate GetTemplate(ISessionBrowserColumnItem columnItemViewModel)
        {
            if (columnItemViewModel == null)
                throw new System.ArgumentNullException();

            // The flags are tested in a fixed order and the first true one wins. For example, a
            // column flagged as both recorder and pinned gets RecorderTemplate. A column with no
            // flag set gets null.
            if (columnItemViewModel.IsIdentifierColumn)
                return IdentifierTemplate;

            if (columnItemViewModel.IsRecorderColumn)
                return RecorderTemplate;

            if (columnItemViewModel.IsPinnedColumn)
                return PinnedTemplate;

            if (columnItemViewModel.IsColorColumn)
                return ColorTemplate;

            if (columnItemViewModel.IsDataSourceColumn)
                return DataSourceTemplate;

            if (columnItemViewModel.IsStateColumn)
                return StateTemplate;

            if (columnItemViewModel.IsOverlayModeColumn)
                return OverlayModeTemplate;

            if (columnItemViewModel.IsPrimaryColumn)
                return PrimaryTemplate;

            return null;
        }
        #endregion // Public Methods
    }
}
