/*
 * Reads and writes parameters and their channels for a configuration identified by an integer id.
 * Writes take an InsertMode and an IDataHelper from the caller. Reads return the parameters and
 * hand back the channels, keyed by uint id, through an out dictionary. They load either from the
 * store or from a DbDataReader that is already open.
 */
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IParameterDal
    {
        void AddParameters(int id, InsertMode insertMode, IEnumerable<ParameterBase> items, List<KeyValuePair<string, uint>> channelMappings, List<KeyValuePair<string, string>> groupMappinngs, IDataHelper dataHelper);
        void AddChannels(int id, InsertMode insertMode, IEnumerable<IChannel> channels, IDataHelper dataHelper);

        List<ParameterBase> GetItems(int id, out Dictionary<uint, IChannel> channels, bool decrypt);

        List<ParameterBase> GetItems(int id, IEnumerable<string> parameterIdentifiers, out Dictionary<uint, IChannel> channels, bool decrypt);

        List<ParameterBase> ReadItems(DbDataReader reader, out Dictionary<uint, IChannel> channels, bool decrypt);
    }
}
