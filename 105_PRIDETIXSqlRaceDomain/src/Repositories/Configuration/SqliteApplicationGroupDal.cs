using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Extensions;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The application groups of a configuration set in a local file and the parameter group tree
    /// under each: one ConfigurationSetParameterGroup row per group and parent, with its depth.
    /// </summary>
    internal class SqliteApplicationGroupDal : DataAccessBase, IGroupDal
    {
        /// <summary>
        /// One result set: each application group of the configuration sets in {0} with each of
        /// its parameter groups (none when the group has no parameter groups); ReadItems reads it.
        /// </summary>
        internal const string SelectGroups = @"SELECT a.[ConfigurationSetId], a.[ApplicationGroupId], a.[ApplicationGroupName], a.[ApplicationGroupDescription],
                   a.[ApplicationId], a.[SupportsRda], a.[ParentOwnerId],
                   g.[ParameterGroupName], g.[ParameterGroupDescription], g.[ParentParameterGroupName], g.[Depth]
            FROM [ConfigurationSetApplicationGroup] a
            LEFT JOIN [ConfigurationSetParameterGroup] g ON g.[ApplicationGroupId] = a.[ApplicationGroupId]
            WHERE a.[ConfigurationSetId] IN ({0})
            ORDER BY a.[ApplicationGroupId], g.[Depth], g.[ParameterGroupId]";

        public SqliteApplicationGroupDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Writes through the given helper, so the rows join the caller's transaction.
        /// </summary>
        public void Add(int id, IEnumerable<ApplicationGroup> items, IDataHelper dataHelper)
        {
            // Each application group is inserted before its parameter groups, because their rows
            // carry the id that last_insert_rowid returns for it.
            foreach (var applicationGroup in items)
            {
                dataHelper.Reset();
                dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                dataHelper.AddParameter("pName", ParameterDirection.Input, DbType.String, applicationGroup.Name);
                dataHelper.AddParameter("pDescription", ParameterDirection.Input, DbType.String, (object)applicationGroup.Description ?? DBNull.Value);
                // ApplicationId is optional. The nullable long stores an absent id as NULL, not as
                // zero.
                dataHelper.AddParameter("pApplicationId", ParameterDirection.Input, DbType.Int64, (object)(long?)applicationGroup.ApplicationId ?? DBNull.Value);
                dataHelper.AddParameter("pSupportsRda", ParameterDirection.Input, DbType.Boolean, applicationGroup.SupportsRda);
                dataHelper.AddParameter("pParentOwnerId", ParameterDirection.Input, DbType.Int64, (long)applicationGroup.ParentOwnerID);
                // SQLite returns last_insert_rowid boxed as a long, so the cast must be to long.
                // It is read on this helper's connection, which is why every row here goes through
                // the one helper.
                var applicationGroupId = (long)dataHelper.ExecuteScalar(@"INSERT INTO [ConfigurationSetApplicationGroup]
                        ([ConfigurationSetId], [ApplicationGroupName], [ApplicationGroupDescription], [ApplicationId], [SupportsRda], [ParentOwnerId])
                    VALUES (@pConfigurationSetId, @pName, @pDescription, @pApplicationId, @pSupportsRda, @pParentOwnerId);
                    SELECT last_insert_rowid();");

                // Parameter group rows hold a parent name, not a parent id, so ReadItems rebuilds
                // the tree by matching names.
                foreach (var mapping in applicationGroup.ConstructGroupMappings())
                {
                    dataHelper.Reset();
                    dataHelper.AddParameter("pApplicationGroupId", ParameterDirection.Input, DbType.Int64, applicationGroupId);
                    dataHelper.AddParameter("pName", ParameterDirection.Input, DbType.String, mapping.ParameterGroup.Identifier);
                    dataHelper.AddParameter("pDescription", ParameterDirection.Input, DbType.String, (object)mapping.ParameterGroup.Description ?? DBNull.Value);
                    dataHelper.AddParameter("pParentName", ParameterDirection.Input, DbType.String, (object)mapping.ParentName ?? DBNull.Value);
                    dataHelper.AddParameter("pDepth", ParameterDirection.Input, DbType.Int32, mapping.Depth);
                    dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetParameterGroup]
                            ([ApplicationGroupId], [ParameterGroupName], [ParameterGroupDescription], [ParentParameterGroupName], [Depth])
                        VALUES (@pApplicationGroupId, @pName, @pDescription, @pParentName, @pDepth)");
                }
            }
        }

        public List<ApplicationGroup> GetItems(int id, out List<ParameterGroup> allParameterGroups)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                using (var reader = helper.ExecuteDataReader(string.Format(SelectGroups, "@pConfigurationSetId")))
                {
                    return ReadItems(reader, id, out allParameterGroups);
                }
            }
        }

        /// <summary>
        /// Reads a result set shaped as SelectGroups, keeping the rows of the given configuration
        /// set. A group's sub groups are the groups whose parent it names.
        /// </summary>
        public List<ApplicationGroup> ReadItems(DbDataReader reader, int configurationSetId, out List<ParameterGroup> allParameterGroups)
        {
            var rows = new List<(long ApplicationGroupId, string Name, string Description, uint? ApplicationId, bool SupportsRda, uint ParentOwnerId,
                                 string GroupName, string GroupDescription, string ParentName)>();
            while (reader.Read())
            {
                // SelectGroups can take a list of sets, so the reader may span several of them.
                // Rows of other sets are skipped.
                if (reader.GetInt32(0) != configurationSetId)
                {
                    continue;
                }

                // Nullable columns fall back: SupportsRda to false, ParentOwnerId to 0,
                // descriptions to null. Depth is not read here.
                rows.Add((reader.GetInt64(1),
                          reader.GetString(2),
                          reader.IsDBNull(3) ? null : reader.GetString(3),
                          reader.IsDBNull(4) ? null : (uint)reader.GetInt64(4),
                          !reader.IsDBNull(5) && reader.GetBoolean(5),
                          reader.IsDBNull(6) ? 0u : (uint)reader.GetInt64(6),
                          reader.IsDBNull(7) ? null : reader.GetString(7),
                          reader.IsDBNull(8) ? null : reader.GetString(8),
                          reader.IsDBNull(9) ? null : reader.GetString(9)));
            }

            var applicationGroups = new List<ApplicationGroup>();
            allParameterGroups = new List<ParameterGroup>();
            // The LEFT JOIN repeats the application group columns on every row, so the first row
            // of each group supplies them. A group with no parameter groups has one row with a
            // null GroupName, and that row is dropped below.
            foreach (var appRows in rows.GroupBy(r => r.ApplicationGroupId))
            {
                var first = appRows.First();
                var groupRows = appRows.Where(r => r.GroupName != null).ToList();
                // The key is name, newline, parent, so one name under two parents gives two
                // groups. "Speed" under "Car" keys as "Speed\nCar". A top-level "Speed" keys as
                // "Speed\n", because a null parent concatenates as empty. A repeated name and
                // parent pair makes ToDictionary throw.
                var parameterGroups = groupRows.ToDictionary(
                    r => r.GroupName + "\n" + r.ParentName,
                    r => new ParameterGroup(r.GroupName, r.GroupDescription ?? string.Empty, groupRows.Where(c => c.ParentName == r.GroupName).Select(c => c.GroupName).Distinct()));
                // Links are made in a second pass so that every child object already exists,
                // whatever the row order.
                foreach (var row in groupRows)
                {
                    parameterGroups[row.GroupName + "\n" + row.ParentName].SetSubGroups(
                        groupRows.Where(c => c.ParentName == row.GroupName).Select(c => parameterGroups[c.GroupName + "\n" + c.ParentName]).ToList());
                }

                // Groups with no parent become the application group's top-level sub groups.
                var topLevel = groupRows.Where(r => r.ParentName == null).ToList();
                // A missing description falls back to the group name.
                var applicationGroup = new ApplicationGroup(first.Name, first.Description ?? first.Name, first.ApplicationId, topLevel.Select(r => r.GroupName).ToList())
                {
                    SupportsRda = first.SupportsRda,
                    ParentOwnerID = first.ParentOwnerId
                };
                applicationGroup.SetSubGroups(topLevel.Select(r => parameterGroups[r.GroupName + "\n" + r.ParentName]).ToList());
                applicationGroups.Add(applicationGroup);
                // allParameterGroups gathers every parameter group of every application group,
                // nested ones included.
                allParameterGroups.AddRange(parameterGroups.Values);
            }

            return applicationGroups;
        }
    }
}
