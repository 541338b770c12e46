/*
 * Tracks loaded composite sessions by key; the Try-style add and remove methods return a bool.
 */
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface ILoadedCompositeSessionStore
{
    bool TryAdd(CompositeSessionKey key);
    bool TryRemove(CompositeSessionKey key);
}
