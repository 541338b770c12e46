using System;

namespace ZenteRix.Api.Data.Filter
{
    /// <summary>
    /// New filters are available for the filter id (empty: for every display).
    /// </summary>
    public sealed class FilteredArgs : EventArgs
    {
        public FilteredArgs(string filterId)
        {
            FilterId = filterId;
        }

        public string FilterId { get; }
    }
}
