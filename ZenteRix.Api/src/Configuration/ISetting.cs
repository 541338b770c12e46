namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// One value of a sub-category: its text and the short name of its type ("int", "bool", "double", "string").
    /// </summary>
    public interface ISetting
    {
        string Name { get; }

        string Value { get; }

        string Type { get; }
    }
}
