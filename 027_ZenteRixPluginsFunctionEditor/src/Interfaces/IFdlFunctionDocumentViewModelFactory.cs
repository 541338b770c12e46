/*
 * Creates a function document view model for one definition controller.
 */
namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFdlFunctionDocumentViewModelFactory
    {
        IFunctionDocumentViewModel Create(IFunctionDefinitionController functionDefinitionController);
    }
}
