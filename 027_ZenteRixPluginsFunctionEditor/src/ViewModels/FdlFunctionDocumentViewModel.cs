/*
 * Serves as the document behind an editor tab for one function whose implementation is FDL code.
 * It wraps an IFunctionDefinitionController and reaches the code text through its implementation
 * definition. FunctionText reads and writes that code and marks the function dirty on a real
 * change. Title mirrors the function's name into the editor document's file name, and name and
 * dirty changes on the controller are forwarded as Title and IsDirty notifications. When the view
 * supplies a SyntaxEditor, it is registered with the syntax editor controller and given the FDL
 * language, and text from InsertFunctionEditorText signals goes in at the caret.
 */
using System;
using System.ComponentModel;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Signal;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels;

internal sealed class FdlFunctionDocumentViewModel : ViewModelBase, IFunctionDocumentViewModel, IKeyHandlingSupported
{
    private readonly IDialogProvider                    dialogProvider;
    private readonly IFdlFunctionImplementationDefinition         functionImplementationDef;
    private readonly IKeyHandlingService                keyHandlingService;
    private readonly ILanguageFactory                   languageFactory;
    private readonly ISyntaxEditorController            syntaxEditorController;

    private ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor?       editor;
    private IDisposable?        editorRegistration;
    private bool                isActive;
    private bool                isClosing;

    public FdlFunctionDocumentViewModel(IKeyHandlingServiceFactory keyHandlingServiceFactory, IFunctionDefinitionController functionDefinitionController,
        IDialogProvider dialogProvider, ISignalBus signalBus, ISyntaxEditorController syntaxEditorController, ILanguageFactory languageFactory)
    {
        this.dialogProvider = dialogProvider;
        this.syntaxEditorController = syntaxEditorController;
        this.languageFactory = languageFactory;

        InstanceIdentifier = functionDefinitionController.InstanceIdentifier;

        FunctionDefinition = functionDefinitionController;
        FunctionDefinition.PropertyChanged += HandleFunctionDefinitionPropertyChanged;

        // This is a direct cast, so constructing the view model for a function whose
        // implementation is not FDL throws InvalidCastException.
        functionImplementationDef =
            (IFdlFunctionImplementationDefinition)functionDefinitionController.ImplementationDefinition;

        keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

        keyHandlingService.PreviewKeyHandler += HandlePreviewKeyHandler;

        // Every open document subscribes to the same signal, and
        // HandleInsertFunctionEditorTextData filters by IsActive.
        Disposables.Add(
            signalBus.Subscribe<InsertFunctionEditorText>(HandleInsertFunctionEditorTextData));
    }

    public ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor? Editor
    {
        get =>  editor;
        set
        {
            // The old registration is disposed before switching, so the controller never holds two
            // editors for one document.
            if (editor == value) return;

            editorRegistration?.Dispose();

            editor = value;
            if (editor != null)
            {
                // The document file name is set from Title before registering, and Title's setter
                // keeps it in step afterwards.
                editor.Document.FileName  = Title;
                editorRegistration = syntaxEditorController.RegisterEditor(InstanceIdentifier, Editor);
                LoadLanguage();
                Disposables.Add(editorRegistration);
            }
        }
    }

    public IFunctionDefinitionController FunctionDefinition { get; }

    public string FunctionText
    {
        get
        {
            return functionImplementationDef.FunctionCode;
        }
        set
        {
            // Stored code with only "\n" endings is compared in its "\r\n" form. For example,
            // stored "a\nb" against an incoming "a\r\nb" counts as unchanged, so the editor's
            // line-ending form alone does not mark the function dirty. Code that already contains
            // "\r\n" is compared as it is.
            var updatedValue = functionImplementationDef.FunctionCode.IndexOf("\r\n") < 0 ? functionImplementationDef.FunctionCode.Replace("\n", "\r\n") : functionImplementationDef.FunctionCode;
            if (updatedValue == value)
            {
                return;
            }

            FunctionDefinition.IsDirty = true;
            functionImplementationDef.FunctionCode = value;
            NotifyPropertyChanged(nameof(FunctionText));
        }
    }

    public bool IsActive
    {
        get {  return isActive; }
        set
        {
            if (isActive == value)
            {
                return;
            }

            isActive = value;
            NotifyPropertyChanged(nameof(IsActive));
        }
    }

    public bool IsDirty
    {
        get  { return FunctionDefinition.IsDirty; }
        set  { FunctionDefinition.IsDirty = value; }
    }

    public string Title
    {
        get
        {
            return FunctionDefinition.Name;
        }
        set
        {
            if (FunctionDefinition.Name == value)
            {
                return;
            }

            if (Editor is not null)
            {
                Editor.Document.FileName = value;
            }
            FunctionDefinition.Name = value;
            NotifyPropertyChanged(nameof(Title));
        }
    }

    public bool WindowClosing()
    {
        // After the first approved close, later calls return true without asking again.
        if (isClosing)
        {
            return true;
        }

        // The prompt appears only for unsaved edits on a function that is not deleted and still
        // has a definition. Answering No cancels the close, and any other answer lets it proceed.
        if (IsDirty && !FunctionDefinition.IsDeleted && FunctionDefinition.FunctionDefinition is not null)
        {
            const string message = "The function '{0}' has unsaved changes, Are you sure you want to close?";
            var title = FunctionDefinition.Name;

            if (dialogProvider.ShowYesNoMessageBox(string.Format(message, title)) == DialogResult.No)
            {
                return false;
            }
        }
        isClosing = true;
        return true;
    }

    protected override void OnDisposeManagedResources()
    {
        // The handler is detached before the key handling service it belongs to is disposed.
        keyHandlingService.PreviewKeyHandler -= HandlePreviewKeyHandler;

        FunctionDefinition.PropertyChanged -= HandleFunctionDefinitionPropertyChanged;
        keyHandlingService.Dispose();
        base.OnDisposeManagedResources();
    }

    private void HandleFunctionDefinitionPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(FunctionDefinition.IsDirty):
                NotifyPropertyChanged(nameof(IsDirty));
                break;
            case nameof(FunctionDefinition.Name):
                NotifyPropertyChanged(nameof(Title));
                break;
        }
    }
    /// <summary>
    /// Only the active document takes the text, so a broadcast signal lands in one editor. It is
    /// inserted as a Typing change at the caret offset.
    /// </summary>
    private void HandleInsertFunctionEditorTextData(InsertFunctionEditorText signal)
    {
            if (!IsActive )
        {
            return; 
        }
        Editor.Document.InsertText(TextChangeTypes.Typing, Editor.Caret.Offset, signal.Data.Text );
    }

    private static void HandlePreviewKeyHandler(object? sender, KeyInputInfo e)
    {
        //fix issue with tab key.  By default, the code document translates the key that is pressed to the standard keystroke for a tab,
        //which was causing us to insert a tab, instead we want the input service to handle the key press to allow custom keystrokes to be performed.
        if (sender is EditorView)
        {
            e.IsSuppressed = true;
        }
    }

    private void LoadLanguage()
    {
        if (Editor is null)
        {
           return;
        }
        var language = languageFactory.CreateFDL();

        // If the factory returns no language, the document keeps whatever language it already had.
        if (language is not null)
        {
            Editor.Document.Language = language;
        }
    }
}
