/*
 * Manages pages for COM and .NET callers: activating, duplicating, renaming, removing, colouring,
 * linking a set, and listing a page's displays. Each method forwards its arguments unchanged to
 * AutomationService, which is inherited from the base class with IPageService as the contract, and
 * returns the service's result as is. Pages are addressed only by ObjectId.
 */
using ZenteRix.Automation.Api;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="PageServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IPageServiceClient))]
    [ProgId("ATLAS10.PageServiceClient")]
    [Guid("37310065-BB68-46C0-9552-5D3C54A9A61C")]
    public sealed class PageServiceClient : AutomationServiceClientNoCallbackBase<PageServiceClient, IPageService>, IPageServiceClient
    {
        public void ActivatePage(ObjectId pageId)
        {
            AutomationService.ActivatePage(pageId);
        }
        public void AssociateSetToPage(ObjectId pageId, ObjectId setId)
        {
            AutomationService.AssociateSetToPage(pageId, setId);
        }
        /// <summary>
        /// Returns the Page object the service creates for the copy; the original pageId still
        /// refers to the source page.
        /// </summary>
        public Page DuplicatePage(ObjectId pageId)
        {
            return AutomationService.DuplicatePage(pageId);
        }
        /// <summary>
        /// Returns the page's displays, whose ids can then be passed to DisplayServiceClient for
        /// per-display work.
        /// </summary>
        public Display[] GetDisplaysOfPage(ObjectId pageId)
        {
            return AutomationService.GetDisplaysOfPage(pageId);
        }
        public Page GetPage(ObjectId pageId)
        {
            return AutomationService.GetPage(pageId);
        }        
        public void RemovePage(ObjectId pageId)
        {
            AutomationService.RemovePage(pageId);
        }

        public void RenamePage(ObjectId pageId, string title)
        {
            AutomationService.RenamePage(pageId, title);
        }
        /// <summary>
        /// Pairs with AssociateSetToPage: the flag applies to whatever set that call linked to the
        /// page.
        /// </summary>
        public void SetPageLockedToCurrentAssociation(ObjectId pageId, bool isLockedToCurrentAssociation)
        {
            AutomationService.SetPageLockedToCurrentAssociation(pageId, isLockedToCurrentAssociation);
        }
        /// <summary>
        /// Color comes from ZenteRix.Automation.Api.Models and is forwarded unchanged.
        /// </summary>
        public void SetPageTabColor(ObjectId pageId, Color color)
        {
            AutomationService.SetPageTabColor(pageId, color);
        }
    }
}
