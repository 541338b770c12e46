using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// The row addresses logged on one controller with their data types, for statistics.
    /// </summary>
    internal sealed class Controller
    {
        private readonly Dictionary<uint, DataType> addresses = new Dictionary<uint, DataType>();

        public Controller(int id)
        {
            Id = id;
        }

        public int Id { get; }

        /// <summary>
        /// A repeated address keeps the data type given last.
        /// </summary>
        public void AddAddress(uint rowAddress, DataType dataType)
        {
            addresses[rowAddress] = dataType;
        }

        public override string ToString()
        {
            return string.Format("Controller {0}: {1} addresses, {2}", Id, addresses.Count,
                string.Join(", ", addresses.GroupBy(x => x.Value).Select(g => g.Key + " x" + g.Count())));
        }
    }
}
