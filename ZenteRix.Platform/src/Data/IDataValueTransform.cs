namespace ZenteRix.Platform.Data
{
    /// <summary>
    /// How a value is read before it is formatted.
    /// </summary>
    public interface IDataValueTransform
    {
        TransformInputType TransformInputType { get; }
    }
}
