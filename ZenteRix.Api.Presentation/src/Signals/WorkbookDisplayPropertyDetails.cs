namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// A display property set for every display of a type in the workbook.
    /// </summary>
    public sealed class WorkbookDisplayPropertyDetails
    {
        public WorkbookDisplayPropertyDetails(string displayType, string propertyName)
        {
            DisplayType = displayType;
            PropertyName = propertyName;
        }

        public string DisplayType { get; }

        public string PropertyName { get; }
    }
}
