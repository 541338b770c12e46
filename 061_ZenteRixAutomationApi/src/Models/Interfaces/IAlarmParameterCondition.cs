using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    /// <summary>
    /// Value is a string even for numeric comparisons, so the evaluator must parse it against the
    /// parameter's data type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("9D63A9D3-9CFB-41AA-B2E1-4E83E600851E")]
    public interface IAlarmParameterCondition
    {
        /// <summary>
        /// Gets the type of the operator.
        /// </summary>
        /// <value>The type of the operator.</value>
        AlarmOperatorType OperatorType { get; }

        /// <summary>
        /// Gets the identifier of the parameter.
        /// </summary>
        /// <value>The identifier of the parameter.</value>
        string ParameterIdentifier { get; }

        /// <summary>
        /// Gets the value that is evaluated by the operator.
        /// </summary>
        /// <value>The value.</value>
        string Value { get; }

        /// <summary>
        /// Gets or sets the type of the condition.
        /// </summary>
        /// <value>The type of the condition.</value>
        AlarmConditionType ConditionType { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the condition.
        /// </summary>
        /// <value>The identifier.</value>
        ObjectId Id { get; set; }
    }
}
