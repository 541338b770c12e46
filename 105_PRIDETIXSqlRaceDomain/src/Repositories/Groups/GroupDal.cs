/*
 * Stores and loads application groups for a session through stored procedures. AddApplicationGroup
 * sends a whole group as XML in one call and reads the new group id from an output parameter.
 * GetApplicationGroupsBySessionId reads the session's application groups and, for each row, runs a
 * second query that loads that group's parameter groups. That query returns flat rows carrying a
 * Depth and a parent id, which are rebuilt into a tree of top-level groups with their subgroups
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Groups
{
    internal class GroupDal : DataAccessBase, IGroupDal
    {
        /// <summary>
        /// Only the context's connection string is passed to the base class; each method opens its
        /// own DataHelper with it.
        /// </summary>
        public GroupDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Adds a new application group to the specified user session
        /// </summary>
        /// <param name="groupXml"></param>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        /// The new group id
        /// </returns>
        public int AddApplicationGroup(XElement groupXml, int sessionId)
        {
            using (DataHelper dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                // The XML is passed to the procedure in its string form.
                dataHelper.AddParameter("pGroupXML", ParameterDirection.Input, SqlDbType.Xml, groupXml.ToString());
                DbParameter groupId = dataHelper.AddParameter("pApplicationGroupId", ParameterDirection.Output, SqlDbType.Int, 32);

                // Allows up to 300 seconds, because a single call inserts a whole group.
                dataHelper.CommandTimeout = 300;
                dataHelper.ExecuteNonQuery("prc_GroupBulkInsert");
                // The output value is read only after execution; the int cast throws if the
                // procedure leaves it unset or DBNull.
                return (int)groupId.Value;
            }
        }

        /// <summary>
        /// Gets a list of application groups for a specified SessionId.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        /// A list of ApplicationGroups
        /// </returns>
        public List<ApplicationGroup> GetApplicationGroupsBySessionId(int sessionId)
        {
            List<ApplicationGroup> applicationGroups = new List<ApplicationGroup>();

            using (DataHelper dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("@pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (var reader = dataHelper.ExecuteDataReader("prc_ApplicationGroupBySessionGet"))
                {
                    // Ordinals are looked up once, before the loop, so that each row is read by
                    // index.
                    int applicationGroupIdOrdinal = reader.GetOrdinal("ApplicationGroupId");
                    int applicationGroupNameOrdinal = reader.GetOrdinal("ApplicationGroupName");
                    int applicationGroupDescriptionOrdinal = reader.GetOrdinal("ApplicationGroupDescription");
                    int applicationIdOrdinal = reader.GetOrdinal("ApplicationId");

                    while (reader.Read())
                    {
                        // Each application group row triggers a separate parameter-group query, so
                        // loading n groups makes n extra procedure calls.
                        applicationGroups.Add(new ApplicationGroup(reader.GetStringValue(applicationGroupNameOrdinal), reader.GetStringValue(applicationGroupDescriptionOrdinal), reader.GetNullableUintValue(applicationIdOrdinal), new List<string>())
                        {
                            SessionId = sessionId,
                            InternalParameterGroups = GetParameterGroupsByApplicationGroupId(reader.GetIntValue(applicationGroupIdOrdinal))
                        }); ;
                    }
                }
            }

            // Returns an empty list when the session has no application groups.
            return applicationGroups;
        }

        /// <summary>
        /// Gets the list of parameter groups for a specified application group Id
        /// </summary>
        /// <param name="applicationGroupId">The application group id.</param>
        /// <returns>
        /// List of Parameter Groups
        /// </returns>
        private List<ParameterGroup> GetParameterGroupsByApplicationGroupId(int applicationGroupId)
        {
            using (DataHelper dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("@pApplicationGroupId", ParameterDirection.Input, SqlDbType.Int, applicationGroupId);

                List<ParameterGroup> parentParameterGroups = new List<ParameterGroup>();
                // Holds every group read so far, keyed by id, so later rows can find their parent.
                Dictionary<int, ParameterGroup> parameterGroupLookup = new Dictionary<int, ParameterGroup>();

                using (var reader = dataHelper.ExecuteDataReader("prc_ParameterGroupByApplicationGroupGet"))
                {
                    while (reader.Read())
                    {
                        int depth = reader.GetIntValue("Depth");
                        ParameterGroup parameterGroup = PopulateParameterGroupFromReader(reader);

                        // Add throws if the procedure returns the same ParameterGroupId twice.
                        parameterGroupLookup.Add(parameterGroup.Id, parameterGroup);

                        if (depth == 0)
                        {
                            // Top level group - add to parent groups
                            parentParameterGroups.Add(parameterGroup);
                        }
                        else
                        {
                            // Add to parent group
                            int parentParameterGroupId = reader.GetIntValue("ParentParameterGroupId");
                            // The parent's row must come before its child's row. For example,
                            // group 5 at depth 0 is added to the top level, and group 7 at depth 1
                            // with parent 5 is then attached under it. If 7 arrived first, the
                            // lookup would throw KeyNotFoundException.
                            parameterGroupLookup[parentParameterGroupId].AddSubGroup(parameterGroup);
                        }                       
                    }
                }

                // Only depth-0 groups are returned; deeper groups are reachable only through their
                // parents' subgroups.
                return parentParameterGroups;
            }
        }

        /// <summary>
        /// Populates the parameter group from reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>A new parameter group</returns>
        private ParameterGroup PopulateParameterGroupFromReader(IDataReader reader)
        {
            // Reads columns by name on the row the caller's reader is positioned on, without
            // advancing the reader.
            var parameterGroup = new ParameterGroup(reader.GetStringValue("ParameterGroupName"),
                                                    reader.GetStringValue("ParameterGroupDescription"))
            {
                Id = reader.GetIntValue("ParameterGroupId")
            };

            return parameterGroup;
        }
   }
}
