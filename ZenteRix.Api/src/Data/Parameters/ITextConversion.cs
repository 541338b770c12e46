using System.Collections.Generic;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A conversion of values to texts.
    /// </summary>
    public interface ITextConversion : IConversion
    {
        bool TryLookupText(double value, out string text);

        /// <summary>
        /// The texts by value.
        /// </summary>
        IReadOnlyDictionary<double, string> TextLookupValues { get; }
    }
}
