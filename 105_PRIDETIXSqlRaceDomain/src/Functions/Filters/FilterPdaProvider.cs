using System.Collections.Generic;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Domain.Parameters;
using PRIDETIX.SqlRace.Domain.VirtualParameters;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions.Filters;

/// <summary>
/// Reads a filter parameter ("Input:App:Filter:Value") as a parameter computed from its input the
/// way a virtual parameter is: the input's values, in engineering units, go through the filter's
/// processor, and the output is read 1:1.
/// </summary>
internal sealed class FilterPdaProvider : IFilterPdaProvider
{
    private readonly IParameterValueObjectPool parameterValueObjectPool;
    private readonly IMetricsService2 metricsService;
    private readonly ISampleArrayFactory sampleArrayFactory;

    public FilterPdaProvider(IParameterValueObjectPool parameterValueObjectPool, IMetricsService2 metricsService, ISampleArrayFactory sampleArrayFactory)
    {
        this.parameterValueObjectPool = parameterValueObjectPool;
        this.metricsService = metricsService;
        this.sampleArrayFactory = sampleArrayFactory;
    }

    /// <summary>
    /// Null when the input is not in the session or the filter names no processor of one input.
    /// </summary>
    public ParameterDataAccessBase CreateFilterPda(Session activeSession, ParameterBase parameterInSession, ParsedFilterParameterIdentifier parsedParameterIdentifier)
    {
        // The template is made before the input is checked; either missing makes the result null.
        var filter = FilterTemplate.Create(parsedParameterIdentifier.UniqueIdentifier, parsedParameterIdentifier.FilterParameterValue);
        if (parameterInSession == null || filter == null)
        {
            return null;
        }

        var identifier = parsedParameterIdentifier.ParameterIdentifierWithFilter;
        // The only source is the input parameter found in the session, looked up by its own
        // identifier.
        var sourcePdas = SourcePdaFactory.CreateSourcePdaList(identifier, new List<string> { parameterInSession.Identifier }, activeSession);
        var reader = activeSession.SessionChannelContext.PrimaryChannelDataReader;
        var pipelineBuilder = new VirtualParameterPipelineBuilder(identifier, identifier, reader, activeSession, filter, sourcePdas, sampleArrayFactory);
        var sourceDataContext = new VirtualSourceDataContext(identifier, identifier, activeSession, filter, sourcePdas, pipelineBuilder);

        // A 1:1 conversion, so the output keeps the filter's values as they come, in the input's
        // engineering units.
        var conversion = RationalConversion.CreateSimple1To1Conversion("1to1", string.Empty, Format.Decimal(3, 2));
        // The output takes its limits, warning limits and data bit mask from the input parameter,
        // and is identified by the full identifier including the filter.
        var output = new VirtualParameter(identifier, parsedParameterIdentifier.OutputParameterName, parsedParameterIdentifier.OutputParameterName,
            parameterInSession.MaximumValue, parameterInSession.MinimumValue, parameterInSession.WarningMaximumValue, parameterInSession.WarningMinimumValue, 0,
            conversion.Name, parameterInSession.DataBitMask, 0, identifier, LanguageType.FdlSharp, parameterInSession.ApplicationName);

        // A new factory with its own counters on each call, not the one a FunctionPdaProvider
        // builds in Configure.
        var factory = new ParameterPdaFactory(activeSession, parameterValueObjectPool, metricsService, sampleArrayFactory, new PdaCounters(activeSession.Identifier));
        return factory.CreatePdaForParameter(output, sourceDataContext, conversion, new VirtualPdaExecutionTimingsCounters(metricsService, activeSession.Identifier));
    }
}
