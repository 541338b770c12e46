/*
 * Defines the top-level view model of the markers editor. It exposes the user and lap marker
 * lists, the active session container, the current x-axis mapping name, a title and a close
 * command, and it takes key handling from IKeyHandlingSupported.
 */
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.MarkersEditor.Constants;
using ZenteRix.Plugins.MarkersEditor.ViewModels;

namespace ZenteRix.Plugins.MarkersEditor.Interfaces
{
    public interface IMarkersEditorViewModel : IKeyHandlingSupported
    {
        ICommand CloseCommand { get; }
        IUserMarkersViewModel UserMarkersViewModel { get; }
        ILapMarkersViewModel LapMarkersViewModel { get; }
        ICompositeSessionContainerController ActiveCompositeSessionContainer { get; }
        string ActiveXAxisMappingName { get; }
        string Title { get; }
    }
}
