namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// Checks a function written in version 1 of FDL.
    /// </summary>
    internal interface IFdlV1FunctionValidator : IFunctionValidator
    {
    }
}
