namespace ZenteRix.Platform.Data
{
    /// <summary>
    /// Turns a format string of another notation into a <see cref="IDataValueConversion"/>.
    /// </summary>
    public interface IFormatStringConverter
    {
        /// <summary>
        /// False, with no conversion, when the format string is not of the converter's notation.
        /// </summary>
        bool TryConvert(string formatString, out IDataValueConversion conversion);
    }
}
