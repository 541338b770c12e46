namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// The application a logging configuration belongs to.
    /// </summary>
    internal sealed class App
    {
        internal ushort Id { get; set; }

        internal string Name { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Id);
        }
    }
}
