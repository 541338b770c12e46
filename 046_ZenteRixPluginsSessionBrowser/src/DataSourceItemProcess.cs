/*
 * Pairs an old data source with a new one and treats two pairs as equal when both their new and
 * old source names match. Equals and GetHashCode use the same names, so instances can serve as set
 * or dictionary keys.
 */
using System;
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Plugins.SessionBrowser
{
    public sealed class DataSourceItemProcess
    {
        public DataSourceItemProcess(IDataSource oldDataSource, IDataSource newDataSource)
        {
            OldDataSource = oldDataSource;
            NewDataSource = newDataSource;
        }

        #region Properties

        public IDataSource NewDataSource { get; }
        public IDataSource OldDataSource { get; }

        #endregion

        #region Object Overrides
        public override bool Equals(Object obj)
        {
            if (obj is DataSourceItemProcess processItem)
                return NewDataSource.Name.Equals(processItem.NewDataSource.Name) && OldDataSource.Name.Equals(processItem.OldDataSource.Name);

            return false;
        }

        /// <summary>
        /// Combines the same two names that Equals compares, so equal pairs always hash alike;
        /// weighting the new name by 33 makes swapped old and new names usually hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 33 * NewDataSource.Name.GetHashCode();
            hash += OldDataSource.Name.GetHashCode();
            return hash;
        }
        #endregion
    }
}
