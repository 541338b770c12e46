/*
 * Builds rows for a table named SessionConfigurationSet, one per pair of configuration set id and
 * channel offset, each tagged with the session id given at construction.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal class SessionConfigurationSetDataTable : ColumnMappedDataTable<KeyValuePair<int,uint>>
	{
		private readonly int sessionId;

		public SessionConfigurationSetDataTable(int sessionId, int capacity) : base("SessionConfigurationSet", capacity)
		{
			this.sessionId = sessionId;

			AddColumnMapping(0, new ColumnNameType{Name="SessionId", Type=typeof(int).FullName});
			AddColumnMapping(1, new ColumnNameType{Name="ConfigurationSetId", Type=typeof(int).FullName});
			AddColumnMapping(2, new ColumnNameType{Name="ChannelOffset", Type=typeof(long).FullName});
			AddColumnMapping(3, new ColumnNameType{Name="CreatedDateTime", Type=typeof(DateTime).FullName});
		}

		/// <summary>
		/// Values must follow the column mappings: session id, the pair's Key as configuration set
		/// id, its Value as channel offset, then the local time of the call; the uint offset fits
		/// the long column for every value.
		/// </summary>
		public override void Add(KeyValuePair<int, uint> configSetChannelOffsetPair)
		{
			Rows.Add(new object[] {sessionId, 
				configSetChannelOffsetPair.Key, 
				configSetChannelOffsetPair.Value, 
				DateTime.Now});
		}
	}
}
