/*
 * Connects callers to the row definition DAL for the session and hands it serializer delegates, so
 * the DAL itself converts between RowDataDefinition objects and bytes. The serializer is chosen
 * once, in the constructor, from the session's minimum readable version.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal class RowDefinitionRepository : IRowDefinitionRepository
    {
        private readonly IRowDefinitionDal rowDefinitionDal;
        private readonly ISerializer<RowDataDefinition> serializer;

        public RowDefinitionRepository(ISessionContext sessionContext)
        {
            rowDefinitionDal = DataAccessFactory.GetInstance<IRowDefinitionDal>(sessionContext);
            // System.Version parsing throws if MinimumVersionToRead is null or is not a version
            // string such as "1.2", so construction fails before any DAL call.
            var minVer = new Version(sessionContext.MinimumVersionToRead);
            serializer = DatabaseSerializerFactory.GetInstance<ISerializer<RowDataDefinition>>(minVer);
        }

        public void Add(RowDataDefinition item)
        {
            rowDefinitionDal.Add(item, serializer.Serialize);
        }

        public void Remove(RowDataDefinition item)
        {
            rowDefinitionDal.Delete(item);
        }

        public IDictionary<uint, RowDataDefinition> GetBySessionId(int sessionId)
        {
            return rowDefinitionDal.GetItems(sessionId, serializer.Deserialize);
        }

        public void Flush()
        {
            rowDefinitionDal.Flush();
        }
    }
}
