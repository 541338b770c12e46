/*
 * Holds the identifier under which the display-properties hotkey handler is registered.
 */
#region

using System;

#endregion

namespace ZenteRix.Plugins.WebBrowser.Input
{
    internal static class InputCommandId
    {
        public static readonly Guid ShowDisplayProperties = new Guid("E2BE455F-8E11-4316-80E8-8B4A1BCCC847");
    }
}
