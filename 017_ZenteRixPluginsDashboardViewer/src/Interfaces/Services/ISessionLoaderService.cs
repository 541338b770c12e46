/*
 * Disposable contract that manages named session loaders. One loader is chosen by name as the
 * current one, and it supplies context menu items for a selected session key. It also loads a live
 * session's chosen parameter identifiers under a given load strategy.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    internal interface ISessionLoaderService : IDisposable
    {
        ISessionLoader CurrentSessionLoader { get; }
        IList<IContextMenuItemViewModel> GetContextMenuItemsForCurrentLoader(string selectedSessionKey);
        IEnumerable<string> GetSessionLoaderNames();
        void LoadSession(IDashboardLiveSession session, IList<string> parameterIdentifiersToLoad, SessionLoadStrategy strategy);
        void SetCurrentSessionLoader(string name);
    }
}
