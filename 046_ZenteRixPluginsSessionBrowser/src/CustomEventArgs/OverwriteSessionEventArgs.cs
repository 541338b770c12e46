/*
 * Event data that carries a single hierarchical item, set once in the constructor and exposed
 * read-only.
 */
using System;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.SessionBrowser.CustomEventArgs
{
    public sealed class OverwriteSessionEventArgs : EventArgs
    {
        public OverwriteSessionEventArgs(IHierarchicalItem hierarchicalItem)
        {
            HierarchicalItem = hierarchicalItem;
        }
        public IHierarchicalItem HierarchicalItem { get; private set; }
    }
}
