namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// A build error described by text only.
    /// </summary>
    public sealed class FunctionBuildError : IFunctionBuildError
    {
        public FunctionBuildError(string errorText, bool isWarning = false)
        {
            ErrorText = errorText;
            IsWarning = isWarning;
        }

        public string ErrorText { get; }

        public bool IsWarning { get; }
    }
}
