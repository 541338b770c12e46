/*
 * Builds a new FunctionDefinitionController on each call from a function definition and the editor
 * controller. The factory itself holds no state.
 */
namespace ZenteRix.Plugins.FunctionEditor.Factories
{
    using System.Diagnostics.CodeAnalysis;
    using ZenteRix.Api.Data.Functions;
    using ZenteRix.Plugins.FunctionEditor.Controllers;
    using ZenteRix.Plugins.FunctionEditor.Interfaces;

    [ExcludeFromCodeCoverage]
    internal sealed class FunctionDefinitionControllerFactory : IFunctionDefinitionControllerFactory
    {
        public IFunctionDefinitionController Create(IFunctionDefinition functionDefinition, IFunctionEditorController functionEditorController)
        {
            return new FunctionDefinitionController(functionDefinition, functionEditorController);
        }
    }
}
