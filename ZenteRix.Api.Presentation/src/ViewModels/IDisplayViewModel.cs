using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// The view model of a display on a page.
    /// </summary>
    public interface IDisplayViewModel : IScopedActiveViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        bool IsActive { get; set; }

        AtlasColor BackgroundColor { get; set; }

        /// <summary>
        /// Whether the display shows its title bar.
        /// </summary>
        bool TitleBarVisible { get; set; }

        /// <summary>
        /// The display's model.
        /// </summary>
        Display Display { get; }

        string DisplayPropertiesViewName { get; }

        Guid InstanceIdentifier { get; }

        /// <summary>
        /// The display type's key.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// The x-axis mapping the display uses; null when it plots against time.
        /// </summary>
        IXAxisMappingAdapter XAxisMappingAdapter { get; }

        /// <summary>
        /// The name of the x-axis mapping the display uses; null when it plots against time.
        /// </summary>
        string XAxisMappingName { get; }

        string ParameterPropertiesViewName { get; }

        /// <summary>
        /// Whether the display closes without asking.
        /// </summary>
        bool ForceRemove { get; set; }

        /// <summary>
        /// Whether the display keeps its set when the page's set changes.
        /// </summary>
        bool IsLockedToCurrentAssociation { get; set; }

        ICompositeSessionContainerController CompositeSessionContainerController { get; }

        event EventHandler CompositeSessionContainerChanged;

        IParameterSetProvider ParameterSetProvider { get; }

        /// <summary>
        /// Associates the display with the set (Empty: with none); with save, the association is kept in the model.
        /// </summary>
        void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, bool save = true);

        /// <summary>
        /// The displays shown inside this display.
        /// </summary>
        IList<IDisplayViewModel> NestedDisplays { get; }

        event NotifyCollectionChangedEventHandler NestedDisplaysCollectionChanged;

        /// <summary>
        /// Whether the display is in a floating window.
        /// </summary>
        bool IsFloating { get; set; }

        /// <summary>
        /// Whether the display's parameter sets were synchronised with its set's sessions.
        /// </summary>
        bool IsParameterSetSynchedWithSession { get; }

        void ForceRefreshCalculatedParameters();

        bool SelectedIsDescendant(string identity);

        void SetModel(ModelBase model);

        bool CanModifyWindowContextMenu { get; }

        IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow();

        IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow();
    }
}
