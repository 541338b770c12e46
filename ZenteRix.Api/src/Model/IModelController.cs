namespace ZenteRix.Api.Model
{
    /// <summary>
    /// Creates the items of the workbook model.
    /// </summary>
    public interface IModelController
    {
        Display CreateDisplay(string parentIdentity, string displayType);
    }
}
