/*
 * One parameter's read result: raw values, formatted strings, timestamps, units and data type,
 * held as plain settable properties.
 */
namespace ZenteRix.Plugins.ExportData.Model
{
    internal class ParameterResultData
    {
        public string DataType { get; set; }
        public string ParameterName { get; set; }
        public long[] Timestamps { get; set; }
        public string Units { get; set; }
        public double[] Values { get; set; }
        public string[] FormattedValues { get; set; }
    }
}
