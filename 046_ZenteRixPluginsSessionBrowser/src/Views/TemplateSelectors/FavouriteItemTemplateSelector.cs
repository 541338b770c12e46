/*
 * Chooses the filter or folder template by the runtime type of a favourite item.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;

namespace ZenteRix.Plugins.SessionBrowser.Views.TemplateSelectors
{
    internal sealed class FavouriteItemTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        public DataTemplate FilterFavouriteTemplate { get; set; }

        public DataTemplate FolderFavouriteTemplate { get; set; }

        #endregion

        /// <summary>
        /// Subclasses also match, and the filter check comes first. Null and any other type get no
        /// template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if(item is FilterFavouriteItem)
            {
                return this.FilterFavouriteTemplate; 
            }

            if(item is FolderFavouriteItem)
            {
                return this.FolderFavouriteTemplate;
            }

            return null;
        }
    }
}
