/*
 * Schema migrations for SQLite session databases, applied by SimpleMigrations in ascending order
 * of their numbers 148 to 157, each number matching a schema version where 151 means 1.51. Several
 * steps only advance the recorded version and change no tables. The steps that change tables
 * switch SQLite foreign-key enforcement off, rebuild a table by renaming it, creating the new
 * shape, copying rows and dropping the old copy, and switch enforcement back on in a finally
 * block. Every Down is empty, so none of these steps can be reversed.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Database.SQLiteMigrations
{
    using System;
    using System.Data;
    using System.Data.Common;

    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper;

    using SimpleMigrations;
    
    /// <summary>
    /// Turns a migration number into a dotted version by putting a point before its last two
    /// digits.
    /// </summary>
    internal class SQLiteMigrationTools
    {
        internal static string LongToStringVersionConvert(long version)
        {
            // Numbers below 100 have no two-digit minor part to split off, so they all map to
            // "1.0"; otherwise 151 gives "1.51" and 1000 gives "10.00".
            if (version < 100)
            {
                return "1.0";
            }
            else
            {
                string v = version.ToString().TrimEnd();
                return v.Insert(v.Length - 2, ".");
            }
        }
    }

    /// <summary>
    /// The baseline and the next two migrations have empty bodies; applying them only moves the
    /// database's migration number forward.
    /// </summary>
    [Migration(148, "Baseline")]
    internal class Baseline : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
        }
    }

    [Migration(149, "Sync version to 1.49")]
    internal class DeleteOldVersionTable : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
        }
    }

    [Migration(150, "Sync version to 1.50")]
    internal class Empty150 : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
        }
    }

    [Migration(151, "Sync version to 1.51")]
    internal class Empty151 : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
            // Enforcement is off while SessionAssociate is rebuilt so renaming, copying and
            // dropping the table do not trigger foreign-key checks midway; the finally turns it
            // back on even if a step throws.
            Execute("PRAGMA foreign_keys=off;");
            try
            {
                Execute("ALTER TABLE SessionAssociate RENAME TO _SessionAssociate_old;");
                // SQLite cannot add a foreign key to an existing table with ALTER TABLE, so the
                // table is recreated with the ParentSessionKey reference to Session.
                Execute(@"CREATE TABLE [SessionAssociate] ( [SessionAssociateId] integer PRIMARY KEY AUTOINCREMENT NOT NULL, [ParentSessionKey] guid NOT NULL, [ChildSessionKey] guid NOT NULL, [AssociateName] nvarchar(255), [AssociateGroup] nvarchar(255), [VersionNumber] integer, [CreateDateTime] datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP) , 
FOREIGN KEY ([ParentSessionKey]) REFERENCES [Session]([SessionGUID]) );");
                // SELECT * copies by position, so the new table must keep the old column count and
                // order.
                Execute("INSERT INTO SessionAssociate SELECT * FROM _SessionAssociate_old;");
                Execute("DROP TABLE _SessionAssociate_old;");
            }
            finally
            {
                Execute("PRAGMA foreign_keys=on;");
            }
        }
    }

    [Migration(152, "Sync version to 1.52")]
    internal class Empty152 : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
            Execute("PRAGMA foreign_keys=off;");
            try
            {
                // No changes for V 1.52
            }
            finally
            {
                Execute("PRAGMA foreign_keys=on;");
            }
        }
    }

    [Migration(153, "Sync version to 1.53")]
    internal class Empty153 : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
            Execute("PRAGMA foreign_keys = OFF;");
            try
            {
                // FastConfiguration is created first because the rebuilt ConfigurationSet
                // references it. The INSERT names the eight old columns and leaves
                // FastConfigurationHash NULL on every copied row, which the nullable column and
                // its foreign key allow; SELECT * therefore depends on the old table having
                // exactly those columns in that order.
                Execute(@"
CREATE TABLE [FastConfiguration] (
  [FastConfigurationHash]  CHAR(64) NOT NULL PRIMARY KEY, -- effectively non-clustered
  [FastConfigurationFlags] INTEGER NOT NULL,
  [Data]                   BLOB NOT NULL,
  [CreateDateTime]         DATETIME NOT NULL DEFAULT(CURRENT_TIMESTAMP)
);

ALTER TABLE [ConfigurationSet]
RENAME TO[_ConfigurationSet_old];

CREATE TABLE [ConfigurationSet] (
  [ConfigurationSetId]          INTEGER       PRIMARY KEY AUTOINCREMENT NOT NULL,
  [ConfigurationSetIdentifier]  NVARCHAR(150) NOT NULL,
  [ConfigurationSetDescription] NVARCHAR(150),
  [CreateDateTime]              DATETIME      NOT NULL DEFAULT(CURRENT_TIMESTAMP),
  [AppVersionUsedToCreate]      NVARCHAR(80)  NOT NULL,
  [MinimumDBVersionToRead]      NVARCHAR(80)  NOT NULL,
  [IsValid]                     BIT,
  [OwnerId]                     INTEGER,
  [FastConfigurationHash]       CHAR(64)      NULL,
  FOREIGN KEY ([FastConfigurationHash]) REFERENCES [FastConfiguration]([FastConfigurationHash])
);

INSERT INTO [ConfigurationSet] (
  [ConfigurationSetId],
  [ConfigurationSetIdentifier],
  [ConfigurationSetDescription],
  [CreateDateTime],
  [AppVersionUsedToCreate],
  [MinimumDBVersionToRead],
  [IsValid],
  [OwnerId]
)
SELECT * FROM [_ConfigurationSet_old];

DROP TABLE [_ConfigurationSet_old];
                ");
            }
            finally
            {
                Execute("PRAGMA foreign_keys = ON;");
            }
        }
    }

    [Migration(154, "Sync version to 1.54")]
    internal class Empty154 : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
            Execute("PRAGMA foreign_keys=off;");
            try
            {
                // No change to DB for V 1.54
            }
            finally
            {
                Execute("PRAGMA foreign_keys=on;");
            }
        }
    }

    [Migration(155, "Sync version to 1.55")]
    internal class Empty155 : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
            Execute("PRAGMA foreign_keys=off;");
            try
            {
                // No change to DB for V 1.55
            }
            finally
            {
                Execute("PRAGMA foreign_keys=on;");
            }
        }
    }

    [Migration(156, "Sync version to 1.56")]
    internal class Empty156 : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
            Execute("PRAGMA foreign_keys=off;");
            try
            {
                // No change to DB for V 1.56
            }
            finally
            {
                Execute("PRAGMA foreign_keys=on;");
            }
        }
    }

    [Migration(157, "Sync version to 1.57, expand Marker capabilities")]
    internal class UpdateMakers : Migration
    {
        protected override void Down()
        {
        }

        protected override void Up()
        {
            Execute("PRAGMA foreign_keys=off;");
            try
            {
                // Both new columns are added before the backfill, which writes to them;
                // MarkerLabel is created afterwards and its rows are deleted along with their
                // Marker.
                Execute(@"ALTER TABLE Marker ADD COLUMN EndTimestamp integer;");
                Execute(@"ALTER TABLE Marker ADD COLUMN MarkerGuid text;");
                UpdateExistingMarkers();
                Execute(@"CREATE TABLE MarkerLabel(
                                    LabelId INTEGER PRIMARY KEY ASC,
                                    MarkerId INTEGER NOT NULL,
                                    Name TEXT,
                                    Label TEXT,
                                    Value TEXT,
                                    Format TEXT,
                                    Description TEXT,
                                    Unit TEXT,
                                    FOREIGN KEY(MarkerId) REFERENCES Marker(MarkerId) ON DELETE CASCADE);");
            }
            finally
            {
                Execute("PRAGMA foreign_keys=on;");
            }
        }

        /// <summary>
        /// Backfills every existing marker: one parameterised UPDATE is built once and rerun per
        /// row with new values. EndTimestamp is set to the start Timestamp, so an old marker at
        /// 1000 becomes a span from 1000 to 1000, and each marker gets its own new GUID stored as
        /// text.
        /// </summary>
        private void UpdateExistingMarkers()
        {
            var command = CreateCommand("UPDATE Marker SET MarkerGuid = @pMarkerGuid, EndTimestamp = @pEndTimestamp WHERE MarkerId = @pMarkerId");
            var paramMarkerGuid = command.CreateParameter();
            paramMarkerGuid.DbType = DbType.String;
            paramMarkerGuid.ParameterName = "pMarkerGuid";
            var paramEndTimestamp = command.CreateParameter();
            paramEndTimestamp.DbType = DbType.Int64;
            paramEndTimestamp.ParameterName = "pEndTimestamp";
            var paramMarkerId = command.CreateParameter();
            paramMarkerId.DbType = DbType.Int32;
            paramMarkerId.ParameterName = "pMarkerId";
            command.Parameters.Add(paramMarkerGuid);
            command.Parameters.Add(paramEndTimestamp);
            command.Parameters.Add(paramMarkerId);

            // Dapper maps the selected MarkerId and Timestamp columns onto MarkerIdTimestamp by
            // name.
            var markerRows = Connection.Query<MarkerIdTimestamp>("SELECT MarkerId, Timestamp FROM Marker");
            foreach (var row in markerRows)
            {
                paramMarkerId.Value = row.MarkerId;
                paramEndTimestamp.Value = row.Timestamp;
                paramMarkerGuid.Value = Guid.NewGuid().ToString();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Row shape for that query; its property names must match the selected column names for
        /// the mapping to fill them.
        /// </summary>
        private sealed class MarkerIdTimestamp
        {
            public long MarkerId { get; set; }
            public long Timestamp { get; set; }
        }
    }
}
