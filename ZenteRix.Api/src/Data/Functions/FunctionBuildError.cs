namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// One error from building a function, held only as its text.
    /// </summary>
    public sealed class FunctionBuildError : IFunctionBuildError
    {
        public FunctionBuildError(string errorText)
        {
            ErrorText = errorText;
        }

        public string ErrorText { get; }
    }
}
