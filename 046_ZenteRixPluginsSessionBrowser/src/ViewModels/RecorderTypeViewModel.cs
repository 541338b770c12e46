/*
 * Backs one recorder type in the list and offers a command that creates a new recorder of that
 * type and opens the recorder window for it.
 */
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
  internal sealed class RecorderTypeViewModel : WrapperViewModel<IRecorderTypeController>
  {
    private readonly IRecordersService recordersService;

    private readonly IViewService viewService;

    public RecorderTypeViewModel(IRecordersService recordersService, IViewService viewService, IRecorderTypeController model)
      : base(model)
    {
      this.recordersService = recordersService;
      this.viewService = viewService;

      AddRecorderCommand = new DelegateCommand(ExecuteAddRecorderCommand);
    }

    public ICommand AddRecorderCommand { get; private set; }

    private void ExecuteAddRecorderCommand()
    {
      // The service may return null for the type identifier, and then the command does nothing.
      var newRecorder = recordersService.CreateRecorder(Model.Id);
      if (newRecorder != null)
      {
        // The recorder gets the service's current persistence level and is initialised before it
        // is added to its type controller and shown in the dialog.
        newRecorder.AddPersistenceLevel(recordersService.PersistenceLevel);
        newRecorder.Initialise();

        Model.Add(newRecorder);
        viewService.OpenDialogWindow(LayoutSettingCategories.RecorderWindow, new Parameter<IRecorder>(newRecorder));
      }
    }
  }
}
