/*
 * Opens the import/export window through the view service each time it runs; CanExecute always
 * returns true and this class never raises CanExecuteChanged, so the command stays enabled.
 */
using System;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.ConfigurationManagement.Properties;

namespace ZenteRix.Plugins.ConfigurationManagement.ViewModels
{
	/// <summary>
	/// A command that opens the import/export window.
	/// </summary>
	internal sealed class LaunchImportExportWindowCommand : ICommand
	{
		private readonly IViewService viewService;

		public LaunchImportExportWindowCommand(IViewService viewService)
		{
			this.viewService = viewService;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			viewService.OpenWindow(Resources.ImportExportWindow);
		}
	}
}
