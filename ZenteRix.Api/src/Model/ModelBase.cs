namespace ZenteRix.Api.Model
{
    /// <summary>
    /// Base of the workbook model items: besides their properties, they keep the named values of
    /// <see cref="EntityBase"/>.
    /// </summary>
    public abstract class ModelBase : EntityBase
    {
        /// <summary>
        /// The item's title as the user sees it.
        /// </summary>
        public string Title { get; set; }
    }
}
