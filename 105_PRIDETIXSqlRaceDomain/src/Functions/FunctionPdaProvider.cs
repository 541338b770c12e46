using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Functions.Filters;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Domain.Parameters;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Makes the data access objects of the function parameters of one session (one instance a
    /// session, configured by its PdaController). A function's stored outputs are read from the
    /// channels of the session's functions session; outputs computed in memory or sample by
    /// sample are read from the channels of the function parameter or of the function's inputs.
    /// The functions sessions store and the filter provider are used when the container has them.
    /// </summary>
    internal sealed class FunctionPdaProvider : IFunctionPdaProvider
    {
        private readonly IParameterValueObjectPool parameterValueObjectPool;
        private readonly IMetricsService2 metricsService;
        private readonly ISampleArrayFactory sampleArrayFactory;
        private readonly IParameterDataAccessObjectsTracker parameterDataAccessObjectsTracker;
        private readonly IFunctionsSessionsStore functionsSessionsStore;
        private readonly IFilterPdaProvider filterPdaProvider;

        /// <summary>
        /// Null until Configure is called; every method that reads them needs Configure first.
        /// </summary>
        private Session session;
        private PdaExecutionTimingsCountersBase executionTimingsCounters;
        private IParameterPdaFactory parameterPdaFactory;

        public FunctionPdaProvider(IParameterValueObjectPool parameterValueObjectPool, IMetricsService2 metricsService, ISampleArrayFactory sampleArrayFactory,
            IParameterDataAccessObjectsTracker parameterDataAccessObjectsTracker, IFunctionsSessionsStore functionsSessionsStore = null, IFilterPdaProvider filterPdaProvider = null)
        {
            this.parameterValueObjectPool = parameterValueObjectPool;
            this.metricsService = metricsService;
            this.sampleArrayFactory = sampleArrayFactory;
            this.parameterDataAccessObjectsTracker = parameterDataAccessObjectsTracker;
            this.functionsSessionsStore = functionsSessionsStore;
            this.filterPdaProvider = filterPdaProvider;
        }

        public void Configure(Session session, PdaCounters counters, PdaExecutionTimingsCountersBase executionTimingsCounters)
        {
            this.session = session;
            this.executionTimingsCounters = executionTimingsCounters;
            // Rebuilt on each Configure, so it always uses the latest session and counters.
            parameterPdaFactory = new ParameterPdaFactory(session, parameterValueObjectPool, metricsService, sampleArrayFactory, counters);
        }

        public ParameterDataAccessBase CreateFilterPda(ParameterBase parameter, ParsedFilterParameterIdentifier parsedFilterParameterIdentifier)
        {
            // Null when the container gave no filter provider.
            return filterPdaProvider?.CreateFilterPda(session, parameter, parsedFilterParameterIdentifier);
        }

        public IFunctionParameterInternal CreateInternalProxy(IFunctionParameter functionParameter)
        {
            // Only parameters that implement IFunctionParameterInternal can be used; any other
            // throws, naming the parameter and the session.
            return functionParameter as IFunctionParameterInternal
                   ?? throw new InvalidOperationException($"Function parameter {functionParameter.Identifier} of session {session.Key} is not bound to a function.");
        }

        /// <summary>
        /// Null when the session has no functions session or it holds no stored output for the
        /// parameter.
        /// </summary>
        public ParameterDataAccessBase CreatePda(FunctionParameter functionParameter, StatisticOption trendStatisticOption = StatisticOption.None)
        {
            if (!TryGetStoredOutput(functionParameter, out var output, out var functionsSession))
            {
                return null;
            }

            // The function argument is passed as null because the stored output's own channels are
            // all that is read.
            var sourceDataContext = CreateSourceDataContextForStoredFunctionOutputParameter(output, functionsSession, null);
            return parameterPdaFactory.CreatePdaForParameter(functionParameter, sourceDataContext, GetConversion(functionParameter, output, functionsSession), executionTimingsCounters, trendStatisticOption);
        }

        public ImmediateInstantaneousFunctionSourceDataContext CreateSourceDataContextForImmediateInstantaneousFunction(string functionParameterId, IFunctionObject function)
        {
            // Inputs not found in the session, or not channel-based, are dropped by OfType without
            // error, so the context reads only the remaining channels.
            var inputChannels = function.InputParameterIdentifiers
                .Select(session.GetParameterInSession)
                .OfType<ChannelBasedParameter>()
                .SelectMany(x => x.Channels)
                .ToList();
            var reader = session.SessionChannelContext.PrimaryChannelDataReader;
            return new ImmediateInstantaneousFunctionSourceDataContext(functionParameterId, function, reader,
                new ChannelSelector(() => reader.GetChannels(inputChannels), new List<uint>(), false), new DataProcessorPipelineBuilder(reader));
        }

        public SourceDataContext CreateSourceDataContextForInMemoryFunction(IFunctionParameter functionParameter, IFunctionObject function)
        {
            // The function argument is not read; the data comes from the function parameter's own
            // channels in this session.
            return CreateSourceDataContext(session, CreateInternalProxy(functionParameter).Channels);
        }

        public SourceDataContext CreateSourceDataContextForStoredFunctionOutputParameter(ChannelBasedParameter functionOutputParameter, Session functionsSession, IFunctionObject function)
        {
            return CreateSourceDataContext(functionsSession, functionOutputParameter.Channels);
        }

        public void InvalidateDataAccess(IFunctionParameter functionParameter)
        {
            // Only ParameterDataAccess instances are invalidated; other kinds tracked for the
            // parameter are skipped.
            foreach (var pda in parameterDataAccessObjectsTracker.GetAllPdasAssociatedWith(session.Key, functionParameter).OfType<ParameterDataAccess>())
            {
                pda.Invalidate();
            }
        }

        public void RecreateDataAccess(IFunctionParameter functionParameter)
        {
            foreach (var pda in parameterDataAccessObjectsTracker.GetAllPdasAssociatedWith(session.Key, functionParameter).OfType<IParameterDataAccessInternal>())
            {
                // When no stored output is found, the data access keeps its current source
                // context.
                if (TryGetStoredOutput(functionParameter, out var output, out var functionsSession))
                {
                    pda.UpdateSourceDataContext(CreateSourceDataContextForStoredFunctionOutputParameter(output, functionsSession, null));
                }
            }
        }

        private bool TryGetStoredOutput(IFunctionParameter functionParameter, out ChannelBasedParameter output, out Session functionsSession)
        {
            output = null;
            functionsSession = null;
            // On false both out values are null. Without a functions sessions store nothing is
            // ever stored.
            if (functionsSessionsStore == null || !functionsSessionsStore.TryGetFunctionsSession(session.Key, out functionsSession))
            {
                return false;
            }

            // The stored output has the function parameter's identifier in the functions session;
            // one that is not channel-based counts as absent.
            output = functionsSession.GetParameterInSession(functionParameter.Identifier) as ChannelBasedParameter;
            return output != null;
        }

        /// <summary>
        /// The function parameter's own conversion, else the stored output's, else 1:1 (as for
        /// virtual parameters without a known conversion).
        /// </summary>
        private ConversionBase GetConversion(ParameterBase functionParameter, ChannelBasedParameter output, Session functionsSession)
        {
            // A name not found in this session's conversions falls through to the stored output's
            // conversion, looked up in the functions session.
            if (functionParameter.ConversionFunctionName != null && session.UniqueConversions.TryGetValue(functionParameter.ConversionFunctionName, out var conversion))
            {
                return conversion;
            }

            if (output.ConversionFunctionName != null && functionsSession.UniqueConversions.TryGetValue(output.ConversionFunctionName, out conversion))
            {
                return conversion;
            }

            // A new 1:1 conversion on each call.
            return RationalConversion.CreateSimple1To1Conversion("1to1", string.Empty, Format.Decimal(3, 2));
        }

        private static SourceDataContext CreateSourceDataContext(Session source, IReadOnlyList<IChannel> channels)
        {
            var reader = source.SessionChannelContext.PrimaryChannelDataReader;
            return new SourceDataContext(reader, new ChannelSelector(() => reader.GetChannels(channels), new List<uint>(), false), new DataProcessorPipelineBuilder(reader));
        }
    }
}
