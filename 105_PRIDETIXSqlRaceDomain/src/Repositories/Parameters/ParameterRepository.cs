/*
 * Stores a session's parameters, mappings and channels, getting an IParameterDal from
 * DataAccessFactory for the given session context on each call. AddParameters writes new
 * parameters, modified parameters and mappings in turn. AddChannels sends channels either to a
 * single bulk copy or, through BatchAction with a size of 1000, to PersistChannels.
 */
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// Handles all database access relating to parameters.
    /// </summary>
    internal class ParameterRepository : IParameterRepository, ISessionSpecific
    {
        /// <summary>
        /// All three writes use one DAL instance and run in this order; if one throws, the later
        /// ones are not attempted.
        /// </summary>
        public void AddParameters(SessionContext sessionContext, IEnumerable<ParameterBase> newParameters, IEnumerable<ParameterBase> modifiedParameters, IEnumerable<System.Collections.Generic.KeyValuePair<string, uint>> channelMappings, IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> groupMappings)
        {
            var dal = DataAccessFactory.GetInstance<IParameterDal>(sessionContext);
            dal.AddNewParameters(sessionContext, newParameters);

            dal.AddModifiedParameters(sessionContext, modifiedParameters);

            dal.AddMappings(sessionContext, channelMappings, groupMappings);
        }
        

        /// <summary>
        /// Adds the specified channels.
        /// </summary>
        /// <param name="sessionContext">The session context.</param>
        /// <param name="channels">The channels.</param>
        /// <param name="initialAdd">if set to <c>true</c> [initial add].</param>
        public void AddChannels(SessionContext sessionContext, IEnumerable<Channel> channels, bool initialAdd)
        {
            // Null and empty input both return before any DAL is created; Count() walks the
            // sequence once, and the path chosen below walks it again.
            int count = channels == null ? 0 : channels.Count();
            if(channels == null || count == 0)
            {
                return;
            }

            if (initialAdd)
            {
                Log.Write(LoggerEventType.Debug, string.Format("Bulk insert copying {0} channels", count));
                var dal = DataAccessFactory.GetInstance<IParameterDal>(sessionContext);
                dal.AddChannelsBulkCopy(sessionContext, channels);
            }
            else
            {
                // Later adds go in batches of 1000, and each batch is handed to PersistChannels
                // together with the session context.
                channels.BatchAction(sessionContext, 1000, PersistChannels);
            }
        }

        private void PersistChannels(SessionContext sessionContext, IList<Channel> channelsToPersist)
        {
            Log.Write(LoggerEventType.Debug, string.Format("Bulk persisting {0} channels", channelsToPersist.Count));
            var dal = DataAccessFactory.GetInstance<IParameterDal>(sessionContext);
            dal.AddChannels(sessionContext, channelsToPersist);
            // Empties the list it was given once its channels are stored.
            channelsToPersist.Clear();
        }
    }
}
