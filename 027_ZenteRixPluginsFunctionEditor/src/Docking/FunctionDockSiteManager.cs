/*
 * Stands between the editor and whichever dock site is attached: activation requests go down to
 * it, and its FunctionDocumentClosed events come back up. The DockSite setter moves the event
 * subscription from the old site to the new one, so only the current site's closes are forwarded.
 * Both activation methods need a dock site set first, or they throw NullReferenceException.
 */
using System;
using ZenteRix.Plugins.FunctionEditor.Controllers;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Docking
{
    internal sealed class FunctionDockSiteManager : IFunctionDockSiteManager
    {
        #region Fields

        private IFunctionDockSite dockSite;

        #endregion

        #region Events

        public event EventHandler<FunctionDocumentClosedEventArgs> FunctionDocumentClosed;

        #endregion

        #region Properties

        public IFunctionDockSite DockSite
        {
            get
            {
                return dockSite;
            }

            // Unsubscribing before subscribing means assigning the same site twice leaves one
            // handler rather than two, and assigning null just detaches.
            set
            {
                if (dockSite != null)
                {
                    UnsubscribeFromDockSiteEvents(dockSite);
                }

                dockSite = value;

                if (dockSite != null)
                {
                    SubscribeToDockSiteEvents(dockSite);
                }
            }
        }

        #endregion

        #region Methods

        public void ActivateDocument(Guid instanceIdentifier)
        {
            // The Guid becomes its default ToString form, lowercase hex with hyphens, and that
            // string must equal a document's string Tag for the lookup to match.
            DockSite.ActivateDocument(instanceIdentifier.ToString());
        }

        public void ActivateToolWindow(string identity)
        {
            DockSite.ActivateToolWindow(identity);
        }

        /// <summary>
        /// Passes the original sender through, so subscribers see the dock site rather than this
        /// manager.
        /// </summary>
        private void HandleFunctionDocumentClosed(object sender, FunctionDocumentClosedEventArgs eventArgs)
        {
            FunctionDocumentClosed?.Invoke(sender, eventArgs);
        }

        private void SubscribeToDockSiteEvents(IFunctionDockSite functionDockSite)
        {
            functionDockSite.FunctionDocumentClosed += HandleFunctionDocumentClosed;
        }

        private void UnsubscribeFromDockSiteEvents(IFunctionDockSite functionDockSite)
        {
            functionDockSite.FunctionDocumentClosed -= HandleFunctionDocumentClosed;
        }

        #endregion
    }
}
