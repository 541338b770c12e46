/*
 * Extension methods that test references and read-only lists for null or emptiness. The list check
 * can also log a warning naming its calling method, so callers can skip missing data instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Plugins.LoadmapDisplay.Helpers
{
  static class ExceptionHelper
  {
    /// <summary>
    /// Checks if an item is not null.
    /// </summary>
    internal static bool IsNotNull<T>(this T value) where T : class => !IsNull(value);

    internal static bool IsNotNullAndIsNotEmpty<T>(this IReadOnlyList<T> value) => IsNotNull(value) && value.Count > 0;

    internal static bool IsNotNullOrEmpty<T>(this IReadOnlyList<T> value, ILogger logger)
    {
      var result = IsNotNullAndIsNotEmpty(value);
      if (!result)
      {
        // Frame 1 is the method that called IsNotNullOrEmpty, because frame 0 is this method
        // itself.
        var NullTrace = new StackTrace();
        logger.Warning("Exception Avoided: Calling method: {0}, a property is Null || Empty. Investigate why.", NullTrace.GetFrame(1).GetMethod().Name);
      }
      return result;
    }

    /// <summary>
    /// Checks if an item is null.
    /// </summary>
    internal static bool IsNull<T>(this T value) where T : class => value == null;
  }
}
