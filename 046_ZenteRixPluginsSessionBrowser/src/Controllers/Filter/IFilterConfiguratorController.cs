/*
 * Contract for the session browser's filter controller. It exposes the current customized
 * configuration and sort settings, explicit group management, named favourites, and rebuilding the
 * filter from source groups. Listeners learn about changes through three events. The favourites
 * list comes from the inherited provider interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Api.Filter;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;


namespace ZenteRix.Plugins.SessionBrowser.Controllers.Filter
{
    public interface IFilterConfiguratorController : IFavouriteItemProvider<FilterFavouriteItem>
    {
        #region Events
        event EventHandler ConfigurationChanged;
        event EventHandler FavouritesChanged;
        event EventHandler SourceCollectionChanged;
        #endregion

        #region Properties
        FilterConfigurationViewModel CustomizedConfiguration { get; }
        List<FolderFavouriteItem> FolderFavourites { get; }

        /// <summary>
        /// Gets the direction of the sorting.
        /// </summary>
        ListSortDirection SortDirection { get; }

        /// <summary>
        /// Gets the name of the field to sort by.
        /// </summary>
        string SortField { get; }
        #endregion

        #region Methods
        void AddExplicitGroupName(params string[] groupName);

        List<GroupStatus> AvailableGroups();

        void ClearAllGroups();

        void CreateFavourite(string label);

        /// <summary>
        /// Saves and notifies after the filter is edited; the controller shown also deselects all
        /// favourites here.
        /// </summary>
        void OnConfigurationChanged();

        /// <summary>
        /// Replaces the groups the filter offers. The controller shown drops excluded groups and
        /// groups left without items.
        /// </summary>
        void RebuildFilters(IReadOnlyCollection <FilterGroup> filterGroups);

        void Refresh();

        void RemoveExplicitGroupName(params string[] groupNames);

        void RemoveFavourite(string label);

        void RenameFavourite(string oldName, string newName);

        void SaveState();

        /// <summary>
        /// The label must match an existing favourite; the controller shown throws otherwise.
        /// </summary>
        void SelectFavourite(string label);

        void SetKeywords(string keywords);

        void SetSortFieldAndDirection(string sortField, ListSortDirection direction);
        #endregion
    }
}
