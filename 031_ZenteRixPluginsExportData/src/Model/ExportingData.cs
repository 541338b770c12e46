/*
 * Collects one export's shared timestamps, summary info, title and unit options, and per-parameter
 * results.
 */
using System.Collections.Generic;
using ZenteRix.Plugins.ExportData.Enums;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal class ExportingData
    {
        public List<ParameterResultData> ParametersEntries;

        public ExportingData()
        {
            ParametersEntries = new List<ParameterResultData>();
            Info = new ExportInfo();
            // Starts with an empty array rather than null, so readers can take Length without a
            // null check.
            Timestamps = new long[0];
            ParameterDefinitions = new List<ParameterDefinition>();
            ParameterTitleType = ParameterTitleType.Identifier;
            ExportParameterUnits = true;
        }

        public ExportInfo Info { get; set; }
        public long[] Timestamps { get; set; }
        public TimeType TimeType { get; set; }
        public ParameterTitleType ParameterTitleType { get; set; }
        public bool ExportParameterUnits { get; set; }

        public IList<ParameterDefinition> ParameterDefinitions { get; set; }

        /// <summary>
        /// Adds the result and its definition together so ParametersEntries and
        /// ParameterDefinitions stay aligned by index; adding to only one list breaks that pairing.
        /// </summary>
        public void AddParameter(ParameterResultData data, ParameterDefinition parameterDefinition)
        {
            ParametersEntries.Add(data);
            ParameterDefinitions.Add(parameterDefinition);
        }
    }
}
