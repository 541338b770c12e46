/*
 * Keeps a process-wide list of resolver functions and asks them in the order they were added. The
 * first non-null result wins, and null comes back when none match or none are registered.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.F1Timeline.View;

internal static class TimelineResourceProvider
{
    #region Public Methods

    public static object FindTimelineResource(object key)
    {
        foreach (var resolver in Resolvers)
        {
            var resource = resolver(key);
            if (resource != null)
            {
                return resource;
            }
        }

        return null;
    }

    public static void AddResourceResolver(Func<object, object> resolver)
    {
        Resolvers.Add(resolver);
    }

    #endregion

    #region Private Fields
    private static readonly List<Func<object, object>> Resolvers = new List<Func<object, object>>();

    #endregion
}
