using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Remembers which data access objects were made for a function parameter of a session, so
    /// that they can all be told when the parameter's data changes. The objects are held weakly:
    /// one its owner has let go of drops out of the lists.
    /// </summary>
    internal sealed class ParameterDataAccessObjectsTracker : IParameterDataAccessObjectsTracker
    {
        private readonly object locker = new object();
        private readonly Dictionary<(SessionKey, IFunctionParameter), List<WeakReference<IParameterDataAccess>>> pdas =
            new Dictionary<(SessionKey, IFunctionParameter), List<WeakReference<IParameterDataAccess>>>();

        public void Associate(SessionKey sessionKey, IFunctionParameter parameter, IParameterDataAccess pda)
        {
            lock (locker)
            {
                if (!pdas.TryGetValue((sessionKey, parameter), out var list))
                {
                    list = new List<WeakReference<IParameterDataAccess>>();
                    pdas[(sessionKey, parameter)] = list;
                }

                list.RemoveAll(x => !x.TryGetTarget(out _));
                list.Add(new WeakReference<IParameterDataAccess>(pda));
            }
        }

        public IReadOnlyList<IParameterDataAccess> GetAllPdasAssociatedWith(SessionKey sessionKey, IFunctionParameter parameter)
        {
            lock (locker)
            {
                if (!pdas.TryGetValue((sessionKey, parameter), out var list))
                {
                    return Array.Empty<IParameterDataAccess>();
                }

                list.RemoveAll(x => !x.TryGetTarget(out _));
                return list.Select(x => x.TryGetTarget(out var pda) ? pda : null).Where(x => x != null).ToList();
            }
        }
    }
}
