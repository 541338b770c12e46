namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The connection of functions to the data they are calculated from (handed from the plug-in's view model).
    /// </summary>
    public interface IDataConnectionController
    {
    }
}
