/*
 * Contract for a factory that builds the default column items as a dictionary keyed by string.
 */
using System.Collections.Generic;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ISessionBrowserColumnItemViewModelFactory
    {
        IDictionary<string, ISessionBrowserColumnItem> CreateDefaultColumnItems();
    }
}
