namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The syntax editor of a function document.
    /// </summary>
    internal interface IFunctionSyntaxEditor
    {
    }
}
