/*
 * Bit flags naming child session kinds; All combines Associate 1 and Alternate 2 into 3.
 */
using System;

namespace ZenteRix.Plugins.SessionBrowser.Model
{
    [Flags]
    public enum ChildSessionType
    {
        None = 0,
        Associate = 1,
        Alternate = 2,
        All = Associate | Alternate
    }
}
