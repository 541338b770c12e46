using System;
using System.IO;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Client.Platform.Data.Functions;
using ZenteRix.Plugins.Alarm.Factories;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Tests.P094
{
    /// <summary>
    /// An alarm's threshold conditions become an FDL function that the program's function service builds, as the
    /// alarm build service does before a run; a negated secondary condition is written with FDL's "!".
    /// </summary>
    public class AlarmFunctionFactoryTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance keeps runs apart; Dispose removes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "alarm-functions-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void AThresholdAlarmWithANegatedSecondaryConditionBuildsThroughTheFunctionService()
        {
            var constants = new FunctionConstants();
            // The function service runs over a test environment rooted in that folder.
            var service = new FunctionService(new ClientPlatform.FunctionServiceTests.TestEnvironment(folder), constants);
            var factory = new AlarmFunctionFactory(new FunctionsFactory(constants), constants, new Lazy<IFunctionService>(() => service));
            var definition = new AlarmDefinition { Name = "Hot" };
            definition.PrimaryCondition.ConditionType = ConditionType.Parameter;
            definition.PrimaryCondition.ParameterName = "vCar:Chassis";
            definition.PrimaryCondition.OperatorType = OperatorType.GreaterThan;
            definition.PrimaryCondition.Value = "100";
            definition.SecondaryCondition.ConditionType = ConditionType.Parameter;
            definition.SecondaryCondition.ParameterName = "nEngine:Chassis";
            // EqualsOrLessThan is written as "<=".
            definition.SecondaryCondition.OperatorType = OperatorType.EqualsOrLessThan;
            definition.SecondaryCondition.Value = "5.5";
            // AndNot is written as "&& !(...)" around the secondary condition.
            definition.SecondaryCondition.LogicOperatorType = LogicOperatorType.AndNot;

            var function = factory.CreateFunctionDefinition(new AlarmInfo(definition));

            // Parameter names get a "$" prefix, and values are copied as the text given.
            Assert.Equal("return (($vCar:Chassis > 100) && !($nEngine:Chassis <= 5.5));",
                ((IFdlFunctionImplementationDefinition)function.ImplementationDefinition).FunctionCode);
            // No build errors means the generated code is valid FDL for the function service.
            Assert.Empty(service.BuildFunction(function).Errors);
        }

        public void Dispose()
        {
            // The folder may never have been created; it is deleted with its contents.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
