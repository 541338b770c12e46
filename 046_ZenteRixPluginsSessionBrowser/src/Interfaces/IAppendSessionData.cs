/*
 * Selected session data plus a batch identifier and a composite drop target.
 */
using System;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface IAppendSessionData : ISelectedSessionData
    {
        Guid BatchIdentifier { get; }

        ICompositeSessionViewModel DropTarget { get; }

    }
}
