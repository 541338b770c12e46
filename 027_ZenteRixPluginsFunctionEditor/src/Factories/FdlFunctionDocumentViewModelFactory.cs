/*
 * Builds one FdlFunctionDocumentViewModel per call. The five services injected once into the
 * factory are shared by every view model it creates, and only the function definition controller
 * changes from call to call.
 */
namespace ZenteRix.Plugins.FunctionEditor.Factories
{
    using System.Diagnostics.CodeAnalysis;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Presentation.Dialogs;
    using ZenteRix.Api.Presentation.Input;
    using ZenteRix.Plugins.FunctionEditor.Interfaces;
    using ZenteRix.Plugins.FunctionEditor.ViewModels;

    [ExcludeFromCodeCoverage]
    internal sealed class FdlFunctionDocumentViewModelFactory : IFdlFunctionDocumentViewModelFactory
    {
        private readonly IKeyHandlingServiceFactory keyHandlingServiceFactory;
        private readonly IDialogProvider dialogProvider;
        private readonly ISignalBus signalbus;
        private readonly ISyntaxEditorController syntaxEditorController;
        private readonly ILanguageFactory languageFactory;

        /// <summary>
        /// The arguments are stored without null checks, so a null service only surfaces when a
        /// view model is created or used.
        /// </summary>
        public FdlFunctionDocumentViewModelFactory(IKeyHandlingServiceFactory keyHandlingServiceFactory, IDialogProvider dialogProvider, ISignalBus signalbus, ISyntaxEditorController syntaxEditorController, ILanguageFactory languageFactory)
        {
            this.keyHandlingServiceFactory = keyHandlingServiceFactory;
            this.dialogProvider = dialogProvider;
            this.signalbus = signalbus;
            this.syntaxEditorController = syntaxEditorController;
            this.languageFactory = languageFactory;
        }

        public IFunctionDocumentViewModel Create(IFunctionDefinitionController functionDefinitionController)
        {
            // The stored services are passed in the order the view model constructor expects, with
            // the definition controller second.
            return new FdlFunctionDocumentViewModel(keyHandlingServiceFactory, functionDefinitionController, dialogProvider, signalbus, syntaxEditorController, languageFactory);
        }
    }
}
