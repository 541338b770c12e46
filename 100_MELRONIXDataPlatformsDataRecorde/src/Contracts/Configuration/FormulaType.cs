namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    /// <summary>
    /// The language a formula is written in.
    /// </summary>
    public enum FormulaType
    {
        Fdl,
        CSharp,
        // Names the stream reader (102) and the USB logger recorder (083) map their own values to.
        Data,
        Condition
    }
}
