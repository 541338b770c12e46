/*
 * Declares the COM-visible contract for one page addressed by ObjectId: activation, set
 * association, duplication, listing its displays, reading, removal, renaming, locking and tab
 * color.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("74943F7F-CFF3-4303-ADFC-C18FEBE75F70")]
    public interface IPageServiceClient
    {
        void ActivatePage(ObjectId pageId);

        void AssociateSetToPage(ObjectId pageId, ObjectId setId);

        /// <summary>
        /// Unlike the other mutating members, this one returns a Page, so the duplicate can be used
        /// without a further lookup.
        /// </summary>
        Page DuplicatePage(ObjectId pageId);

        Display[] GetDisplaysOfPage(ObjectId pageId);

        Page GetPage(ObjectId pageId);

        void RemovePage(ObjectId pageId);

        void RenamePage(ObjectId pageId, string title);

        void SetPageLockedToCurrentAssociation(ObjectId pageId, bool isLockedToCurrentAssociation);

        void SetPageTabColor(ObjectId pageId, Color color);
    }
}
