namespace ZenteRix.Api.Data.Errors.Interfaces
{
    /// <summary>
    /// An error of a session's configuration: its name ("Name text") and the identifiers of its current and logged
    /// parameters ("x:Group:y").
    /// </summary>
    public interface IErrorDefinition
    {
        string Name { get; }

        string CurrentIdentifier { get; }

        string LoggedIdentifier { get; }
    }
}
