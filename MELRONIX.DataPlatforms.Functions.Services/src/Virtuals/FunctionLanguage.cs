namespace MELRONIX.DataPlatforms.Functions.Services.Virtuals
{
    /// <summary>
    /// The text languages a virtual parameter's function can be written in.
    /// </summary>
    public enum FunctionLanguage
    {
        Sfdl,
        FdlSharp,
        FdlSharpScript,
        CSharp
    }
}
