namespace ZenteRix.Plugins.TelraVex.Converters
{
    using Types;

    /// <summary>
    /// Maps the name tag of a timing message (the enum's Description, e.g. "linecrossing") to a
    /// <see cref="NameType"/>; an unknown tag gives <see cref="NameType.Unknown"/>.
    /// </summary>
    internal static class NameConverter
    {
        public static NameType GetName(string value)
        {
            return DescriptionLookup.Find(value, NameType.Unknown);
        }
    }
}
