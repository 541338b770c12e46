namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A mapping of the x axis of a workbook (for example distance instead of time), held as named values
    /// ("Name", "ParameterIdentifier", "RegistrationUniqueId", "CanBeRemoved").
    /// </summary>
    public sealed class XAxisMapping : ModelBase
    {
        public string Identity { get; set; }

    }
}
