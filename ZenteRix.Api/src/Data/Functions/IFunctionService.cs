namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The program's functions (calculated parameters).
    /// </summary>
    public interface IFunctionService
    {
        /// <summary>
        /// Sets the format string of the function's output parameter in its definition.
        /// </summary>
        void UpdateFunctionDefinitionFormatString(string functionName, string formatString);

        void UpdateFunctionDefinitionDisplayMaximum(string functionName, double displayMaximum);

        void UpdateFunctionDefinitionDisplayMinimum(string functionName, double displayMinimum);

        void UpdateFunctionDefinitionWarningMaximum(string functionName, double warningMaximum);

        void UpdateFunctionDefinitionWarningMinimum(string functionName, double warningMinimum);
    }
}
