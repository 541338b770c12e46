namespace SELNEVO.Configuration
{
    /// <summary>
    /// Used by classes to indicated they are configurable by a <see cref="Configuration"/> object.
    /// </summary>
    public interface IConfigurable
    {
        /// <summary>
        /// Gets the <see cref="Configuration"/> assigned to this object.
        /// </summary>
        Configuration Configuration { get; }
    }
}
