using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// Adds the ordinal of the application name column to the base parameter ordinals. The reader
    /// must contain the column or construction throws.
    /// </summary>
    internal class ParameterOrdinalsV2 : ParameterOrdinalsBase
    {
        private readonly int applicationName;

        public ParameterOrdinalsV2(IDataRecord reader) : base(reader)
        {
            applicationName = reader.GetOrdinal("ApplicationName");
        }

        public int ApplicationName
        {
            get { return applicationName; }
        }
    }
}
