using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Api.Presentation.Pages
{
    /// <summary>
    /// The view model of a page of the workbook: its displays, tab and session set association.
    /// </summary>
    public interface IPageViewModel : IScopedActiveViewModel
    {
        Page Page { get; }

        IList<IDisplayViewModel> Displays { get; }

        AtlasColor TabColour { get; set; }

        bool IsActive { get; set; }

        bool IsLockedToCurrentAssociation { get; set; }

        bool CanModifyWindowContextMenu { get; set; }

        /// <summary>
        /// Set to close the page without asking the user, once.
        /// </summary>
        bool ForceRemove { get; set; }

        void ActivateDisplay(IScopedActiveViewModel scopedActiveViewModel);

        IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow();

        IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow();

        void SetActiveSetAssociation(bool assignActiveIfNotAssociated, int? forcedAssignment);

        void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerControllerInstanceIdentifier);

        void ToggleSessionEnabled(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionKey compositeSessionKey,
            bool isEnabled);
    }
}
