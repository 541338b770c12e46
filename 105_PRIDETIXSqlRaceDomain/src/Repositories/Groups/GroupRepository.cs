/*
 * Saves application groups for a session and keeps each group's RDA setting in the database.
 * Adding a group inserts it through the group DAL and stores the returned Id on the group. It then
 * writes a default RDA setting unless one was already recorded for that group name. UpdateRDA
 * records an explicit setting in an in-memory lookup before persisting it, so calling it before
 * Add stops the default from being written. The lookup lives only as long as the repository
 * instance.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.Parameters;

namespace PRIDETIX.SqlRace.Domain.Repositories.Groups
{
    internal class GroupRepository : IGroupRepository, ISessionSpecific
    {
        /// <summary>
        /// Maps a group name to the last explicit setting passed to UpdateRDA. Defaults written by
        /// PersistDefaultRda are not added, so adding the same group name twice writes the default
        /// twice. Keys use the default case-sensitive string comparison.
        /// </summary>
        private Dictionary<string, RdaSettings> rdaSettingsLookup;

        public GroupRepository(SessionContext sessionContext)
        {
            SessionContext = sessionContext;
            this.rdaSettingsLookup = new Dictionary<string, RdaSettings>();
        }

        private SessionContext SessionContext { get; set; }

        public void Add(SessionContext sessionContext, ApplicationGroup applicationGroup)
        {
            // The group DAL is taken from the context given to the constructor, whereas the RDA
            // write uses the sessionContext argument.
            var groupDal = DataAccessFactory.GetInstance<IGroupDal>(this.SessionContext);
            applicationGroup.Id = groupDal.AddApplicationGroup(
                applicationGroup.ConstructXmlForBulkInsert(),
                applicationGroup.SessionId);

            this.PersistDefaultRda(sessionContext, applicationGroup);
        }

        public void Add(SessionContext sessionContext, IEnumerable<ApplicationGroup> applicationGroups)
        {
            var groupDal = DataAccessFactory.GetInstance<IGroupDal>(this.SessionContext);
            foreach (ApplicationGroup applicationGroup in applicationGroups)
            {
                applicationGroup.Id = groupDal.AddApplicationGroup(
                    applicationGroup.ConstructXmlForBulkInsert(),
                    applicationGroup.SessionId);

                this.PersistDefaultRda(sessionContext, applicationGroup);
            }
        }

        private void PersistDefaultRda(SessionContext sessionContext, ApplicationGroup applicationGroup)
        {
            RdaSettings rdaSettings;

            // The default is Enabled when the group supports RDA, otherwise Disabled. A null group
            // name makes TryGetValue throw ArgumentNullException.
            if (!this.rdaSettingsLookup.TryGetValue(applicationGroup.Name, out rdaSettings))
            {
                // There is no value set for this application, persist the default setting
                var defaultRdaSetting = applicationGroup.SupportsRda
                                            ? RdaSetting.Enabled
                                            : RdaSetting.Disabled;
                var defaultGroupRdaSettings = new RdaSettings(applicationGroup.Name, defaultRdaSetting);
                Log.Write(
                    LoggerEventType.Information,
                    string.Format("Setting group default for RDA: {0}", defaultGroupRdaSettings));

                var parameterDal = DataAccessFactory.GetInstance<IParameterDal>(sessionContext);
                parameterDal.UpdateRDA(sessionContext, defaultGroupRdaSettings);
            }
        }

        public void UpdateRDA(SessionContext sessionContext, RdaSettings rdaSettings)
        {
            Log.Write(LoggerEventType.Information, String.Format("Persisting RDA settings: {0}", rdaSettings));

            this.rdaSettingsLookup[rdaSettings.ApplicationName] = rdaSettings;

            var parameterDal = DataAccessFactory.GetInstance<IParameterDal>(sessionContext);
            parameterDal.UpdateRDA(sessionContext, rdaSettings);
        }
    }
}
