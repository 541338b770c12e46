/*
 * Builds and registers with the function service a continuous .NET function calculated at 1 Hz. It
 * has one output parameter named "TDiff" in application "Internal", described as "Time Delta",
 * with unit "s" and format "%5.2f". The function is not stored in the session. Its implementation
 * definition points back to this instance, and the build outcome is written to the logger.
 */
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta
{
    internal sealed class TimeDeltaFunctionGenerator : IDotNetFunction
    {
        public const string FunctionDescription = "Time Delta";
        /// <summary>
        /// Identifier that TimeDeltaController uses to find the TDiff parameter set on the display
        /// and in lists of removed parameters; it matches the "TDiff"/"Internal" output parameter
        /// name and application below.
        /// </summary>
        public const string FunctionIdentifier = "TDiff:Internal";
        public const string FunctionName = "TDiff_Internal_DotNet";

        public string Name { get; } = FunctionName;

        public void Initialize(ILogger logger, IFunctionsFactory functionFactory, IFunctionConstants functionConstants, IFunctionService functionService)
        {
            // Time Delta
            var function = functionService.CreateFunctionDefinition(functionConstants.DotNetUniqueId);
            function.CalculateOverWholeSession = false;
            function.FunctionMode = FunctionMode.Continuous;
            function.InterpolateBetweenSamples = false;
            function.JoinGapsAroundNull = false;
            function.Name = FunctionName;
            function.StoreInSession = false;
            ((IDotNetFunctionImplementationDefinition)function.ImplementationDefinition).Function = this;
            function.CalculationModeInfoDefinition.Mode = CalculationMode.RateHertz;
            function.CalculationModeInfoDefinition.Frequency = 1;
            function.AddOutputParameterDefinition(functionFactory.CreateFunctionOutputParameterDefinition("TDiff", "Internal", FunctionDescription, default, ByteOrderType.LittleEndian, default, default, default, default, "%5.2f", "4", "-4", default, false, "s"));

            var result = functionService.BuildFunction(function);

            // Only the first error's text is logged, at the same Information level as success, and
            // no exception is raised.
            if (result.Errors.Count > 0)
            {
                logger.Information($"Time Delta Generator: Error building function: {result.Errors.First().ErrorText}");
            }
            else
            {
                logger.Information("Time Delta Generator: Internal function created successfully.");
            }
        }

        public void Execute(IExecutionContext executionContext)
        {
        }
    }
}
