namespace ZenteRix.Plugins.ExportData.Interfaces
{
    /// <summary>
    /// Options of a formatter; each formatter casts it to the options type it reads.
    /// </summary>
    internal interface IFormatOption
    {
    }
}
