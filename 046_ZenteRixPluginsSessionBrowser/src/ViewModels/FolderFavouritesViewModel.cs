/*
 * Exposes the folder favourites held by a folder favourite controller to a view, through a list
 * property and three commands that select, remove and rename a favourite. Each command forwards to
 * the controller. Renaming first shows a modal dialog to collect the new name. The constructor
 * subscribes to the controller's change event and disposal unsubscribes, and each change makes
 * bound views read Favourites again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.SessionBrowser.Controllers;
using ZenteRix.Plugins.SessionBrowser.Controllers.Folder;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;
using ZenteRix.Plugins.SessionBrowser.Views;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    public class FolderFavouritesViewModel : ViewModelBase, IFavouriteItemProvider<FolderFavouriteItem>
    {
        private readonly IFolderFavouriteController folderFavouriteController;

        public FolderFavouritesViewModel(IFolderFavouriteController folderFavouriteController)
        {
            this.folderFavouriteController = folderFavouriteController;
            SelectFavouriteCommand = new DelegateCommand<FolderFavouriteItem>(HandleSelectFavouriteExecuted);
            RemoveFavouriteCommand = new DelegateCommand<FolderFavouriteItem>(HandleRemoveFavouriteExecuted);
            RenameFavouriteCommand = new DelegateCommand<FolderFavouriteItem>(HandleRenameFavouriteExecuted);
            // This subscription pairs with the unsubscribe in OnDisposeManagedResources. Until the
            // view model is disposed, the controller's event keeps it reachable and its handler
            // keeps firing.
            SubscribeToControllerEvents();
        }

        /// <summary>
        /// Each read copies the controller's favourites into a new list, so a binding holds a
        /// snapshot. Later changes reach the view only through the change notification.
        /// </summary>
        public IEnumerable<FolderFavouriteItem> Favourites => folderFavouriteController.Favourites.ToList();
        
        public ICommand RemoveFavouriteCommand { get; }

        public ICommand RenameFavouriteCommand { get; }

        public ICommand SelectFavouriteCommand { get; }

        public void UnselectAllFolderFavourites()
        {
            folderFavouriteController.UnselectAllFolderFavourites();
        }

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromControllerEvents();
            base.OnDisposeManagedResources();
        }

        private void HandleFolderFavouritesChanged(object sender, System.EventArgs e)
        {
            // Raising a change for Favourites makes bound views read the property again and
            // receive a fresh copy of the list.
            NotifyPropertyChanged(nameof(Favourites));
        }

        private void HandleRemoveFavouriteExecuted(FolderFavouriteItem favourite)
        {
            // A command invoked with no favourite passes null, and this handler does nothing in
            // that case, as do the other two handlers.
            if (favourite == null)
            {
                return;
            }

            // Remove favorite
            folderFavouriteController.RemoveFavourite(favourite);
        }

        private void HandleRenameFavouriteExecuted(FolderFavouriteItem favourite)
        {
            if (favourite == null)
            {
                return;
            }

            // Create the dialog.
            var viewModel = new SaveFilterFavouriteDialogViewModel(folderFavouriteController) { FileName = favourite.Name };
            // The filter favourite save dialog is reused for renaming, prefilled with the
            // favourite's current name. ShowDialog blocks until the dialog closes.
            var dialog = new SaveFilterFavouriteDialogView(viewModel);
            
            dialog.ShowDialog();

            // Only an OK result renames the favourite. Any other result leaves it unchanged.
            if (viewModel.DialogResult == DialogResult.OK)
            {
                // Rename favourite
                folderFavouriteController.RenameFavourite(favourite, viewModel.FileName);
            }
        }

        private void HandleSelectFavouriteExecuted(FolderFavouriteItem selectedFavourite)
        {
            if (selectedFavourite == null)
            {
                return;
            }
            
            // Set favorite.
            folderFavouriteController.SelectFavourite(selectedFavourite);
        }

        private void SubscribeToControllerEvents()
        {
            folderFavouriteController.FolderFavouritesChanged += HandleFolderFavouritesChanged;
        }

        private void UnsubscribeFromControllerEvents()
        {
            folderFavouriteController.FolderFavouritesChanged -= HandleFolderFavouritesChanged;
        }
    }
}
