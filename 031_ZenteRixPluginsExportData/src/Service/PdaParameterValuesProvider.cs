/*
 * Reads one parameter's sampled values for the current session through the PDA service held in an
 * ExecutionContext and packs them into a ParameterResultData. GetData asks the service for
 * timestamps over the range at the given frequency, pulls values at those timestamps, then formats
 * the array that matches the sample mode. The constructor initialises the context's parameter set
 * provider, so the context must already carry one.
 */
using System;
using ZenteRix.Api;
using ExecutionContext = ZenteRix.Plugins.ExportData.Model.ExecutionContext;
using ZenteRix.Api.Core;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ExportData.Service
{
    internal class PdaParameterValuesProvider : IParameterValuesProvider
    {
        private readonly ExecutionContext context;
        private Api.Data.Parameters.IParameterSetProvider parameterSetProvider;

        public PdaParameterValuesProvider(ExecutionContext context)
        {
            this.context = context;
            InitializeParameterSetProvider();
        }

        public ParameterResultData GetData(string parameterIdentifier, long start, long end, double frequency, SampleMode sampleMode)
        {
            var pda = context.PdaService.GetCompositePda(context.Session.Key, parameterIdentifier);
            var timestamps = context.PdaService.TimestampsFor(start, end, frequency);
            var values = pda.GetNextData(timestamps, sampleMode, false);

            // A null result from the PDA ends the call with null before the parameter is looked up
            // or anything is formatted.
            if (values == null)
            {
                return null;
            }

			var parameter = context.Session.Source.GetParameterByIdentifier(parameterIdentifier);
            // Formatting uses the mode-specific array, for example DataMax under Max, while Values
            // below is always Data, so the two can differ.
            var parameterData = GetParameterValuesData(values, sampleMode);
            var formattedValues = context.PdaService.GetFormattedValues(parameter, parameterData);

            return new ParameterResultData
            {
                ParameterName = parameterIdentifier,
                Values = values.Data,
                FormattedValues = formattedValues,
                Timestamps = values.Timestamp,
                Units = parameter.Units,
                DataType = parameter.DataType,
            };
        }

        private double[] GetParameterValuesData(ParameterValues parameterValues, SampleMode sampleMode)
        {
            switch (sampleMode)
            {
                case SampleMode.ActualOrInterpolate:
                case SampleMode.Smooth:
                case SampleMode.SmoothNoInterpolate:
                    return parameterValues.Data;
                case SampleMode.Max:
                    return parameterValues.DataMax;
                case SampleMode.ActualOrPrevious:
                    return parameterValues.DataFirst;
                case SampleMode.ActualForOrPrevious:
                    return parameterValues.Data;
                default:
                    // An unlisted mode throws only after the PDA has already been read.
                    throw new ArgumentException($"Unhandled sample mode: {sampleMode}");
            }
        }

        private void InitializeParameterSetProvider()
        {
            // The scope identity is named after the runtime type, so a subclass registers under
            // its own name.
            IScopeIdentity id = new ScopeIdentity(GetType().Name);
            Workbook workbook = new Workbook();
            Display display = new Display();

            parameterSetProvider = context.ParameterSetProvider;
            parameterSetProvider.Initialise(id, workbook, display);
        }
    }
}
