using System.Text.Json.Serialization;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// How raw values of a parameter or event word are shown; the kind is named by "$type" in the
    /// specification files.
    /// </summary>
    [JsonPolymorphic]
    [JsonDerivedType(typeof(TextConversionInfo), "text")]
    [JsonDerivedType(typeof(RationalConversionInfo), "rational")]
    public interface IBaseConversionInfo
    {
        string Name { get; }

        string Units { get; }

        string FormatString { get; }
    }
}
