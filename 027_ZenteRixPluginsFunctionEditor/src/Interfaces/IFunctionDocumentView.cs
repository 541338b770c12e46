namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The view of a function's code document.
    /// </summary>
    internal interface IFunctionDocumentView
    {
        /// <summary>
        /// Whether the document is the one shown.
        /// </summary>
        bool IsActive { get; set; }
    }
}
