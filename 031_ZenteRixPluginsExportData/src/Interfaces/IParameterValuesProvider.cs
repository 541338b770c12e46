/*
 * Fetches one parameter's values between two long times, at a given frequency and sample mode.
 */
using ZenteRix.Api;
using ZenteRix.Plugins.ExportData.Model;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface IParameterValuesProvider
    {
        ParameterResultData GetData(string parameterIdentifier, long start, long end, double frequency, SampleMode sampleMode);
    }
}
