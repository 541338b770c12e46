using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter of a loaded session as its data source describes it.
    /// </summary>
    public interface IParameter : IParameterSet
    {
        Guid InstanceIdentifier { get; }

        string FormatString { get; }

        string DataType { get; }

        string DataSource { get; }

        string DataBitMask { get; }

        string ErrorBitMask { get; }

        double Minimum { get; }

        double Maximum { get; }

        double MinimumFrequency { get; }

        double MaximumFrequency { get; }

        /// <summary>
        /// The conversion of the parameter's values; null when there is none.
        /// </summary>
        IConversion Conversion { get; }

        /// <summary>
        /// The time between its samples (nanoseconds); 0 when it is not sampled at a fixed rate.
        /// </summary>
        long Interval { get; }

        /// <summary>
        /// The identifiers of the parameter groups it belongs to.
        /// </summary>
        IReadOnlyList<string> GroupIdentifiers { get; }

        /// <summary>
        /// The key of the composite session the parameter belongs to.
        /// </summary>
        CompositeSessionKey CompositeSessionKey { get; set; }

    }
}
