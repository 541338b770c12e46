using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData
{
    /// <summary>
    /// Cache of scalar data for each channel.
    /// </summary>
    internal interface IScalarDataCache : IDisposable
    {
        /// <summary>
        /// It can add definition to the cache at any time. 
        /// </summary>
        /// <param name="channels"></param>
        void AddDefinition(IList<ICacheChannel> channels);

        /// <summary>
        /// Gets the data store to write the data
        /// </summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        IScalarDataStore GetScalarDataStoreToWrite(uint channelId);

        /// <summary>
        /// Gets the scalar data store to read
        /// </summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        IScalarDataStore GetScalarDataStoreToRead(uint channelId);

        /// <summary>
        /// Sets the scalar data stores
        /// </summary>
        /// <param name="scalarDatas"></param>
        void SetScalarData(IEnumerable<IScalarDataStore> scalarDatas);

        /// <summary>
        /// Definitions of the stores, used when writing them out.
        /// </summary>
        IEnumerable<ScalarDataStoreInformation> GetScalarDataStoreInformation();

        /// <summary>
        /// It can add definition to the cache at any time, to be used for primary storage - deserialization only.
        /// </summary>
        /// <param name="dataCells"></param>
        void AddDefinition(IList<ScalarDataCell> dataCells);
    }
}
