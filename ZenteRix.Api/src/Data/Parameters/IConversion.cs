namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter's conversion of raw values.
    /// </summary>
    public interface IConversion
    {
        /// <summary>
        /// Whether values convert to text (an <see cref="ITextConversion"/>).
        /// </summary>
        bool IsTextConversion { get; }
    }
}
