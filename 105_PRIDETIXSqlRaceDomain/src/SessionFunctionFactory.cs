/*
 * Builds SessionFunction instances that bind a function object to parameters read from an input
 * session and to parameters written to an output session. The executor, deferred data writer and
 * data requester factory come from the constructor and are shared by every function this factory
 * creates. The per-call arguments describe only that function's inputs and outputs.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain
{
    internal class SessionFunctionFactory : ISessionFunctionFactory
    {
        private readonly IFunctionExecutor functionExecutor;
        private readonly IDeferredDataResultProcessor timeSeriesDataWriter;
        private readonly IFunctionDataRequesterFactory functionDataRequesterFactory;

        public SessionFunctionFactory(IFunctionExecutor functionExecutor,
            IDeferredDataResultProcessor timeSeriesDataWriter,
            IFunctionDataRequesterFactory functionDataRequesterFactory)
        {
            this.functionExecutor = functionExecutor;
            this.timeSeriesDataWriter = timeSeriesDataWriter;
            this.functionDataRequesterFactory = functionDataRequesterFactory;
        }

        /// <summary>
        /// Each call creates a new SessionFunction; the shared services come first and the call's
        /// own arguments follow, unchanged and in the same order.
        /// </summary>
        public ISessionFunction Create(IFunctionObject function, ISession inputSession, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap,
            ISession outputSession, IReadOnlyList<FunctionParameter> outputParameters)
        {
            return new SessionFunction(
                functionExecutor,
                timeSeriesDataWriter,
                functionDataRequesterFactory,
                function, inputSession, inputParameterPdaMap, outputSession, outputParameters);
        }
    }
}
