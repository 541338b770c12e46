/*
 * Makes a definition controller that wraps a function definition and is given the owning editor
 * controller.
 */
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionDefinitionControllerFactory
    {
        IFunctionDefinitionController Create(IFunctionDefinition functionDefinition,
            IFunctionEditorController functionEditorController);
    }
}
