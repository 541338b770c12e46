namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// One build error, exposed only as its text.
    /// </summary>
    public interface IFunctionBuildError
    {
        string ErrorText { get; }
    }
}
