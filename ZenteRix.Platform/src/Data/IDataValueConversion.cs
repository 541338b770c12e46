namespace ZenteRix.Platform.Data
{
    /// <summary>
    /// A value's display: the .NET composite format ({0} is the value) and how the value is read first.
    /// </summary>
    public interface IDataValueConversion
    {
        string Format { get; }

        IDataValueTransform Transform { get; }
    }
}
