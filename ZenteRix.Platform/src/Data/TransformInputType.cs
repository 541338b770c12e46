namespace ZenteRix.Platform.Data
{
    /// <summary>
    /// The kind of value a format conversion expects: the text is read as that kind before it is formatted.
    /// </summary>
    public enum TransformInputType
    {
        /// <summary>
        /// The text is formatted as it is.
        /// </summary>
        Text,
        Integer,
        FloatingPoint
    }
}
