using System;
using System.Collections.Generic;
using System.Globalization;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Factories
{
    /// <summary>
    /// Turns an alarm's conditions into an FDL function whose one output parameter is 1 while the
    /// alarm condition holds and 0 otherwise: a parameter condition is "$parameter op value", and a
    /// secondary condition is joined to the primary one by its logic operator. Only parameter
    /// conditions can be written in FDL here; an event condition gives no function, so the build
    /// of that alarm fails.
    /// </summary>
    internal sealed class AlarmFunctionFactory : IAlarmFunctionFactory
    {
        private const string FunctionNamePrefix = "Alarm_";

        private readonly IFunctionsFactory functionsFactory;
        private readonly IFunctionConstants functionConstants;
        private readonly Lazy<IFunctionService> functionService;

        public AlarmFunctionFactory(IFunctionsFactory functionsFactory, IFunctionConstants functionConstants, Lazy<IFunctionService> functionService)
        {
            this.functionsFactory = functionsFactory;
            this.functionConstants = functionConstants;
            this.functionService = functionService;
        }

        public IFunctionDefinition CreateFunctionDefinition(AlarmInfo alarmInfo)
        {
            var definition = alarmInfo.AlarmDefinition;
            var primary = definition.PrimaryCondition;
            var secondary = definition.SecondaryCondition;
            // The secondary condition counts only when its logic operator is not None; otherwise
            // its content is ignored, even an event condition.
            var useSecondary = secondary.LogicOperatorType != LogicOperatorType.None;
            if (primary.ConditionType != ConditionType.Parameter || (useSecondary && secondary.ConditionType != ConditionType.Parameter))
            {
                return null;
            }

            var inputs = new List<string> { primary.ParameterName };
            var code = Comparison(primary);
            if (useSecondary)
            {
                inputs.Add(secondary.ParameterName);
                code = Join(code, Comparison(secondary), secondary.LogicOperatorType);
            }

            // Guid format "N" gives 32 hex digits with no hyphens, so the name is "Alarm_" plus 32
            // characters; the output parameter takes the same name.
            var name = FunctionNamePrefix + definition.Guid.ToString("N");
            var function = functionService.Value.CreateFunctionDefinition(functionConstants.FdlUniqueId);
            function.Name = name;
            function.CalculateOverWholeSession = false;
            function.InterpolateBetweenSamples = false;
            function.JoinGapsAroundNull = false;
            function.StoreInSession = false;
            ((IFdlFunctionImplementationDefinition)function.ImplementationDefinition).FunctionCode = "return " + code + ";";
            function.AddInputParameterIdentifiers(inputs);
            function.AddOutputParameterDefinition(functionsFactory.CreateFunctionOutputParameterDefinition(
                name, string.Empty, definition.Name, 0, null, null, 0, null, null, "%1.0f", "1", "0", 0, false, string.Empty));
            return function;
        }

        private static string Comparison(AlarmCondition condition)
        {
            // A numeric value is rewritten in invariant round-trip form: "1.5e3" becomes "1500".
            // Text that does not parse, such as "1,500", goes into the code unchanged.
            var value = double.TryParse(condition.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                ? number.ToString("R", CultureInfo.InvariantCulture)
                : condition.Value;
            return $"(${condition.ParameterName} {Operator(condition.OperatorType)} {value})";
        }

        private static string Operator(OperatorType operatorType)
        {
            switch (operatorType)
            {
                case OperatorType.LessThan:
                    return "<";
                case OperatorType.EqualsOrLessThan:
                    return "<=";
                case OperatorType.Equals:
                    return "==";
                case OperatorType.NotEquals:
                    return "!=";
                case OperatorType.EqualsOrGreaterThan:
                    return ">=";
                case OperatorType.GreaterThan:
                    return ">";
                default:
                    // An operator with no FDL symbol throws instead of yielding a function.
                    throw new ArgumentOutOfRangeException(nameof(operatorType), operatorType, null);
            }
        }

        private static string Join(string primary, string secondary, LogicOperatorType logicOperator)
        {
            switch (logicOperator)
            {
                case LogicOperatorType.And:
                    return $"({primary} && {secondary})";
                case LogicOperatorType.AndNot:
                    return $"({primary} && !{secondary})";
                case LogicOperatorType.Or:
                    return $"({primary} || {secondary})";
                case LogicOperatorType.OrNot:
                    return $"({primary} || !{secondary})";
                // On two booleans Xor is inequality and XorNot is equality, so XorNot holds when
                // both conditions agree.
                case LogicOperatorType.Xor:
                    return $"({primary} != {secondary})";
                case LogicOperatorType.XorNot:
                    return $"({primary} == {secondary})";
                default:
                    throw new ArgumentOutOfRangeException(nameof(logicOperator), logicOperator, null);
            }
        }
    }
}
