using System;
using ZenteRix.Api.Model;

namespace ZenteRix.Platform.Presentation.Wpf.EventArguments
{
    /// <summary>
    /// A page and what changed on it.
    /// </summary>
    public sealed class PageEventArgs : EventArgs
    {
        public PageEventArgs(Page page, PageEventAction pageEventAction)
        {
            Page = page;
            PageEventAction = pageEventAction;
        }

        public Page Page { get; }

        public PageEventAction PageEventAction { get; }
    }
}
