namespace ZenteRix.Plugins.ExportData.Enums
{
    /// <summary>
    /// The character between the columns of a text export.
    /// </summary>
    internal enum ColumnSeparatorType
    {
        Tab,
        Space,
        Comma,
        Semicolon
    }
}
