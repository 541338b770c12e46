namespace ZenteRix.Api.Data
{
    /// <summary>
    /// A named value that a marker carries.
    /// </summary>
    public interface IMarkerProperty
    {
        string Name { get; }

        string Label { get; }

        string Value { get; }

        string Format { get; }

        string Description { get; }

        string Unit { get; }
    }
}
