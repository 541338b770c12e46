namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// The data result a parameter controller holds (locked for its reader).
    /// </summary>
    public interface IDataResult : IDataResultBase
    {
    }
}
