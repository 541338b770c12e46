namespace ZenteRix.Platform.Data
{
    /// <summary>
    /// <see cref="IDataValueConversion"/> and its <see cref="IDataValueTransform"/>.
    /// </summary>
    public sealed class DataValueConversion : IDataValueConversion, IDataValueTransform
    {
        public DataValueConversion(string format, TransformInputType transformInputType)
        {
            Format = format;
            TransformInputType = transformInputType;
        }

        public string Format { get; }

        /// <summary>
        /// The conversion is its own transform. Format and TransformInputType read through either
        /// interface are the same values.
        /// </summary>
        public IDataValueTransform Transform => this;

        public TransformInputType TransformInputType { get; }
    }
}
