/*
 * Lazily creates and reuses parameter data access objects for single-output functions in one
 * session, keyed by function name. Every lookup and insert runs under one lock, so concurrent
 * callers share one instance per name.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class FunctionPdaCache : IFunctionPdaCache
    {
        private readonly IFunctionsProvider functionsProvider;
        private readonly ISession session;
        private readonly object cacheLock = new object();
        private readonly Dictionary<string, IParameterDataAccess> cache;
        
        public FunctionPdaCache(ISession session, IFunctionsProvider functionsProvider)
        {
            cache = new Dictionary<string, IParameterDataAccess>();
            this.functionsProvider = functionsProvider;
            this.session = session;
        }

        public bool TryGetPdaFor(string functionName, out IParameterDataAccess pda)
        {
            lock (cacheLock)
            {
                if (cache.TryGetValue(functionName, out pda))
                {
                    return true;
                }

                // SingleOrDefault throws if two functions share the name, rather than picking one
                // of them.
                IFunctionObject function = functionsProvider.Functions.SingleOrDefault(f => f.Name == functionName);
                // Unknown functions and functions with zero or several outputs are not cached, so
                // each such call repeats the search and returns false.
                if (function == null
                    || function.OutputParameters.Count != 1)
                {
                    return false;
                }

                string parameterId = function.OutputParameters[0].Identifier;

                pda = session.CreateParameterDataAccess(parameterId);

                cache[functionName] = pda;

                return true;
            }
        }
    }
}
