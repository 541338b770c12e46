/*
 * Command that opens the dashboard window. CanExecute always returns true and CanExecuteChanged is
 * never raised, so a bound control stays enabled.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Commands
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using Api.Presentation.Views;
	using Interfaces.Views;
	using Properties;

	internal class ShowDashboardWindowCommand : ICommand
	{
		private readonly IViewFactory viewFactory;

		public ShowDashboardWindowCommand(IViewFactory viewFactory)
		{
			this.viewFactory = viewFactory;
		}

		public event EventHandler CanExecuteChanged;

		private void ShowDashboard()
		{
			// Each call asks the view factory for an IDashboardWindow under the resource name,
			// then shows and activates it.
			var window = this.viewFactory.CreateView<IDashboardWindow>(Resources.Name, null);
			window.ShowAndActivate();
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			this.ShowDashboard();
		}
	}
}
