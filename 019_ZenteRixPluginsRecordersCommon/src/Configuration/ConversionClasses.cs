using System;
using Newtonsoft.Json;
using ZenteRix.Plugins.Recorders.Common.Interface;

namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    /// <summary>
    /// A generic conversion. Where the db SqlRace.Conversion table 
    /// has issues with a 'value' & 'stringValue' and an optional
    /// 'Generic' type.
    /// </summary>
    public sealed class GenericConversion: IConversion
    {
        /// <summary>
        /// A default value to use in 'value' or 'stringValue' in the db
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// An optional place to capture the 'Formula' at the definition time.
        /// </summary>
        public string Formula { get; set; }

        public string Name { get; set; }
        public string[] StringValues { get; set; }
        public ConversionType Type { get; set; }
        public double[] Values { get; set; }
    }

    /// <summary>
    /// range oject in XDF
    /// </summary>
    public sealed class Range
    {
        public double Max { get; set; }
        public double Min { get; set; }
    }

    public sealed class RationalConversion : IConversion
    {
        public double[] Coefficients { get; set; }
        public ConversionType Type { get; set; }
        public string Name { get; set; }
        public double[] Values { get; set; }
        public string[] StringValues { get; set; }
        public string Formula { get; set; }
        public string DefaultValue { get; set; }
    }
}
