namespace ZenteRix.Platform.Data
{
    /// <summary>
    /// Converts C-style format strings ("%5.2f", "%d", "%x") such as the parameters' format strings.
    /// </summary>
    public interface ICStyleStringFormatConverter : IFormatStringConverter
    {
    }
}
