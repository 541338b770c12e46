/*
 * Contract for folder favourites: create, rename, remove and select them, persist them with
 * SaveState and LoadState, and notify listeners when the list or the selected folder changes.
 */
using System;
using ZenteRix.Plugins.SessionBrowser.Model;

namespace ZenteRix.Plugins.SessionBrowser.Controllers.Folder
{
    public interface IFolderFavouriteController : IFavouriteItemProvider<FolderFavouriteItem>
    {
        #region events
        event EventHandler FolderFavouritesChanged;
        event EventHandler SelectedFolderChanged;
        #endregion

        void CreateFavourite(string name, string favouritePath);
        void LoadState();
        void RemoveFavourite(FolderFavouriteItem favourite);
        void RenameFavourite(FolderFavouriteItem favourite, string newName);
        void SaveState();
        void SelectFavourite(FolderFavouriteItem selectedFavourite);
        void UnselectAllFolderFavourites();
    }
}
