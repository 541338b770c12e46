/*
 * Asks for a filter favourite name in a modal dialog with a question icon, title and message. OK
 * is enabled only while FileName holds non-whitespace text. Pressing it closes the window with
 * DialogResult.OK, which callers check before they read FileName.
 */
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.SessionBrowser.Controllers;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Properties;
using ZenteRix.Platform.Presentation.Wpf.Dialogs;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator
{
	public class SaveFilterFavouriteDialogViewModel : MessageDialogViewModelBase
	{
		private const string QuestionIconSource = @"pack://application:,,,/ZenteRix.Platform.Presentation.Wpf;component/Resources/question.ico";

		public SaveFilterFavouriteDialogViewModel(IFavouriteItemProvider<FavouriteItem> controller)
		{
			ImageSource = QuestionIconSource;
			OkButtonCommand = new DelegateCommand<IWindow>(ExecuteOkButtonCommand, CanExecuteOkButton);
			Title = Resources.SaveFilterFavourite_Title;
			Message = Resources.SaveFilterFavourite_Message;

			// The names are copied once here, so favourites added later do not appear in this
			// list.
			Favourites = controller.Favourites.Select(f => f.Name).ToList();
		}

		private bool CanExecuteOkButton(IWindow obj)
		{
			return !string.IsNullOrWhiteSpace(FileName);
		}

		public ICommand OkButtonCommand { get; }

		public string FileName { get; set; }
		public System.Collections.Generic.List<string> Favourites { get; set; }

		private void ExecuteOkButtonCommand(IWindow window)
		{
			CloseWithResult(window, DialogResult.OK);
		}
	}
}
