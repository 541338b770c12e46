namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A set that the workbook restores when it opens, held as named values.
    /// </summary>
    public sealed class CompositeSessionContainerModel : ModelBase
    {
    }
}
