using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Processors;
using PRIDETIX.SqlRace.Domain.VirtualParameters;

namespace PRIDETIX.SqlRace.Domain.Functions.Filters;

/// <summary>
/// The function of a filter parameter: each value of its one input, in time order, goes through
/// the built-in processor the filter names (derivative, integral, low or high pass at the given
/// frequency).
/// </summary>
internal sealed class FilterTemplate : IVirtualTemplate
{
    private readonly Func<double, long, double> apply;

    private FilterTemplate(Func<double, long, double> apply)
    {
        this.apply = apply;
    }

    public List<IVirtualInput> Inputs { get; set; } = new List<IVirtualInput>();

    /// <summary>
    /// The template of the processor named by the identifier; null for a processor that is not a
    /// filter of one input.
    /// </summary>
    public static FilterTemplate Create(Guid processorIdentifier, double filterParameterValue)
    {
        // The processors are given the sample itself: no function's execution context is involved.
        if (processorIdentifier == BuiltInProcessorUniqueIdentifiers.Derivative)
        {
            var processor = new DerivativeProcessor();
            return new FilterTemplate((value, timestamp) => processor.Execute(null, value, timestamp));
        }

        if (processorIdentifier == BuiltInProcessorUniqueIdentifiers.Integral)
        {
            var processor = new IntegralProcessor();
            return new FilterTemplate((value, timestamp) => processor.Execute(null, value, timestamp));
        }

        if (processorIdentifier == BuiltInProcessorUniqueIdentifiers.LowPassFilter)
        {
            var processor = new LowPassFilterProcessor();
            return new FilterTemplate((value, timestamp) => processor.Execute(null, value, filterParameterValue, timestamp));
        }

        if (processorIdentifier == BuiltInProcessorUniqueIdentifiers.HighPassFilter)
        {
            var processor = new HighPassFilterProcessor();
            return new FilterTemplate((value, timestamp) => processor.Execute(null, value, filterParameterValue, timestamp));
        }

        return null;
    }

    public double GetValue(long timestamp, double[] dataValues)
    {
        return apply(dataValues[0], timestamp);
    }
}
