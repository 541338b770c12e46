/*
 * Factory whose single method supplies an FdlV1 function validator.
 */
namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionValidatorFactory
    {
        IFunctionValidator CreateFdlV1FunctionValidator();
    }
}
