/*
 * Checks one function definition controller and returns the validation results.
 */
using ZenteRix.Plugins.FunctionEditor.Validation;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionValidator
    {
        FunctionValidationResults Validate(IFunctionDefinitionController functionDefinitionController);
    }
}
