/*
 * GetRecorders flattens the recorders of every recorder-type controller into one lazy sequence,
 * and TryGetRecorder scans it for a matching instance identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Plugins.SessionBrowser.Extensions
{
    public static class RecordersServiceExtensions
    {
        /// <summary>
        /// Returns false with a null recorder when nothing matches; duplicates resolve to the first
        /// in controller order.
        /// </summary>
        public static bool TryGetRecorder(this IRecordersService recordersService, Guid recorderId, out IRecorder recorder)
        {
            recorder = recordersService.GetRecorders().FirstOrDefault(r => r.InstanceIdentifier == recorderId);

            return recorder != null;
        }

        public static IEnumerable<IRecorder> GetRecorders(this IRecordersService recordersService)
        {
            return recordersService.RecorderTypeControllers.SelectMany(c => c.Recorders);
        }
    }
}
