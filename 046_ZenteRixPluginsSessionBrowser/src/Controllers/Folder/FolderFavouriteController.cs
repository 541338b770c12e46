/*
 * Keeps an in-memory list of folder favourites, mirrors it into the configuration service and
 * raises change events so views can refresh. The constructor loads the stored list first. Create,
 * remove and rename each change the list, then save it, then raise FolderFavouritesChanged, so
 * listeners read data that has already been stored. Selection lives on the items themselves and is
 * not saved by the select methods. SelectFavourite also raises SelectedFolderChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using ZenteRix.Platform;

namespace ZenteRix.Plugins.SessionBrowser.Controllers.Folder
{
    public class FolderFavouriteController : IFolderFavouriteController
    {
        private readonly ISessionBrowserConfigurationService configurationService;
        private readonly List<FolderFavouriteItem> favourites = new List<FolderFavouriteItem>();
        private readonly JsonSerializer serializer = new JsonSerializer();

        public FolderFavouriteController(ISessionBrowserConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            LoadState();
            FolderFavouritesChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler FolderFavouritesChanged;
        public event EventHandler SelectedFolderChanged;

        #region IFolderFavouriteController

        /// <summary>
        /// Returns a fresh name-sorted copy on each read, so callers can't alter the backing list.
        /// The items are shared references, though, so renaming or selecting through them changes
        /// the stored objects.
        /// </summary>
        public IEnumerable<FolderFavouriteItem> Favourites => favourites
                                                               .OrderBy(f => f.Name)
                                                               .ToList()
                                                               .AsReadOnly();


        public void CreateFavourite(string name, string favouritePath)
        {
            var item = new FolderFavouriteItem(name, favouritePath);
            favourites.Add(item);

            SaveState();
            FolderFavouritesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LoadState()
        {
            var serializedState = configurationService.GetFolderFavouriteControllerSerializedState();

            // A missing state or a null list leaves the current favourites untouched rather than
            // clearing them.
            if (serializedState?.Favourites != null)
            {
                favourites.Clear();
                favourites.AddRange(serializedState.Favourites);

                FolderFavouritesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Remove matches by the item's equality. An item not in the list removes nothing, yet the
        /// state is still saved and the event still raised.
        /// </summary>
        public void RemoveFavourite(FolderFavouriteItem favourite)
        {
            favourites.Remove(favourite);

            SaveState();
            FolderFavouritesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Changes the item in place, and it need not be in the list. The new position shows on the
        /// next read of Favourites, because sorting happens there.
        /// </summary>
        public void RenameFavourite(FolderFavouriteItem favourite, string newName)
        {
            favourite.Name = newName;

            SaveState();
            FolderFavouritesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SaveState()
        {
            // Stores the name-sorted snapshot, so the stored order follows names rather than
            // insertion.
            var serializedState = new FolderFavouriteControllerSerializedState()
            {
                Favourites = Favourites.ToList()
            };

            configurationService.SetFolderFavouriteControllerSerializedState(serializedState);
        }

        /// <summary>
        /// Afterwards only the passed item is marked. It is marked even if it is not in the list,
        /// and nothing is saved.
        /// </summary>
        public void SelectFavourite(FolderFavouriteItem selectedFavourite)
        {
            favourites.ForEach(s => s.IsSelected = false); //First unselect them all, then select
            selectedFavourite.IsSelected = true;

            FolderFavouritesChanged?.Invoke(this, EventArgs.Empty);
            SelectedFolderChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UnselectAllFolderFavourites()
        {
            favourites.ForEach(s => s.IsSelected = false); //First unselect them all

            FolderFavouritesChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion IFolderFavouriteController
    }

    /// <summary>
    /// Holder handed to the configuration service; its list is what LoadState reads back.
    /// </summary>
    public class FolderFavouriteControllerSerializedState
    {
        public List<FolderFavouriteItem> Favourites;
    }
}
