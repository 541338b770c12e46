namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// The data result a parameter controller holds (locked for its reader).
    /// </summary>
    public interface IDataResult : IDataResultBase
    {
        /// <summary>
        /// The request the result answers; null for values read outside a request.
        /// </summary>
        IDataRequest Request { get; }
    }
}
