namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    /// <summary>
    /// The language a formula is written in.
    /// </summary>
    public enum FormulaType
    {
        Fdl,
        CSharp
    }
}
