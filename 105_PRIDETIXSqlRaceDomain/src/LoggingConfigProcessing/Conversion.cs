namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// A conversion as a logging configuration defines it; subclasses hold the kind's values.
    /// </summary>
    internal abstract class Conversion
    {
        internal string Name { get; set; }

        internal string Units { get; set; }

        internal string Format { get; set; }

        public override string ToString()
        {
            return string.Format("Name: {0}, Units: {1}, Format: {2}", Name, Units, Format);
        }
    }
}
