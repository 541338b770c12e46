namespace ZenteRix.Api.Model
{
    /// <summary>
    /// One plug-in's configuration saved with a workbook, under the section's name; its content is kept as named values
    /// (<see cref="EntityBase"/>).
    /// </summary>
    public sealed class WorkbookSection : ModelBase
    {
        public string Name { get; set; }
    }
}
