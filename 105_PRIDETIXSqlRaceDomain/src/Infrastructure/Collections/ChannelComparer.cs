/*
 * Orders channels by data source: Synchro first, then Periodic, then any other source, then
 * RowData last. Two channels of the same non-Periodic source compare equal.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Collections
{
    internal class ChannelComparer : IComparer<IChannel>
    {
        public int Compare(IChannel x, IChannel y)
        {
            // Interval matters only when both are Periodic. For intervals 1000 and 500 the result
            // is positive, so the 500 channel sorts first.
            if (x.DataSource == ChannelDataSourceType.Periodic && y.DataSource == ChannelDataSourceType.Periodic)
            {
                return x.Interval.CompareTo(y.Interval);
            }
            if (x.DataSource == ChannelDataSourceType.RowData)
            {
                return y.DataSource == ChannelDataSourceType.RowData ? 0 : 1;
            }
            if (x.DataSource == ChannelDataSourceType.Synchro)
            {
                return y.DataSource == ChannelDataSourceType.Synchro ? 0 : -1;
            }
            // From here x is neither RowData nor Synchro, so y's source alone decides against
            // those two.
            if (y.DataSource == ChannelDataSourceType.RowData)
            {
                return -1;
            }
            if (y.DataSource == ChannelDataSourceType.Synchro)
            {
                return 1;
            }
            if (x.DataSource == ChannelDataSourceType.Periodic)
            {
                return -1;
            }
            return y.DataSource == ChannelDataSourceType.Periodic ? 1 : 0;
            
        }
    }
}
