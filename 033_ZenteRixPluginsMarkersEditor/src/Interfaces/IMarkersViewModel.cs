/*
 * Defines a disposable marker list view model. It offers commands to add, delete, edit, go to and
 * update markers, the item collection with its selected entry, the editor in use, and the session
 * and x-axis mapping it works against.
 */
using System;
using System.Windows.Input; 
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.MarkersEditor.ViewModels;

namespace ZenteRix.Plugins.MarkersEditor.Interfaces
{
    public interface IMarkersViewModel : IDisposable
    {
        ICommand AddCommand { get; }
        ICommand DeleteCommand { get; }
        ICommand EditCommand { get; }
        ICommand GotoCommand { get; }
        ICommand UpdateCommand { get; }

        bool CanAddOrEditMarkers { get; }
        bool IsSelected { get; set; }
        DeferredNotificationObservableCollection<MarkerItemViewModel> Items { get; } 
        MarkerItemViewModel SelectedMarker { get; set; }
        IMarkerEditorViewModel MarkerEditor { get; set; }
        ICompositeSessionController Session { get; set; }
        IXAxisMappingInstance XAxisMappingInstance { get; set; }
    }
}
