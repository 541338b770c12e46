using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.ScalarData
{
    /// <summary>
    /// The scalar data definitions of a session in its database, stored serialized.
    /// </summary>
    internal class ScalarDataDefinitionRepository : IScalarDataDefinitionRepository
    {
        private readonly IScalarDataDefinitionDal definitionDal;
        /// <summary>
        /// A single serializer is used for both directions. Its methods are handed to the data
        /// access, which only moves bytes.
        /// </summary>
        private readonly ISerializer<ScalarDataDefinition> serializer = new ScalarDataDefinitionSerializerV1();

        public ScalarDataDefinitionRepository(ISessionContext sessionContext)
        {
            definitionDal = DataAccessFactory.GetInstance<IScalarDataDefinitionDal>(sessionContext);
        }

        public void Add(ScalarDataDefinition item)
        {
            definitionDal.Add(item, serializer.Serialize);
        }

        public void Remove(ScalarDataDefinition item)
        {
            definitionDal.Delete(item);
        }

        public IDictionary<uint, ScalarDataDefinition> GetBySessionId(int sessionId)
        {
            // Keyed by entity id. When the same entity has several rows, the row with the highest
            // id wins.
            return definitionDal.GetItems(sessionId, serializer.Deserialize);
        }
    }
}
