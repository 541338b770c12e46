/*
 * Disposable contract that maps a path string to a resolved path string.
 */
using System;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface IShortcutHelper : IDisposable
    {
        string ResolveShortcut(string path);
    }
}
