/*
 * Returns a fresh FdlV1FunctionValidator on every call. The factory holds no state and takes no
 * dependencies.
 */
namespace ZenteRix.Plugins.FunctionEditor.Factories
{
    using System.Diagnostics.CodeAnalysis;
    using ZenteRix.Plugins.FunctionEditor.Interfaces;
    using ZenteRix.Plugins.FunctionEditor.Validation;

    [ExcludeFromCodeCoverage]
    internal sealed class FunctionValidatorFactory : IFunctionValidatorFactory
    {
        public IFunctionValidator CreateFdlV1FunctionValidator()
        {
          return new FdlV1FunctionValidator();
        }
    }
}
