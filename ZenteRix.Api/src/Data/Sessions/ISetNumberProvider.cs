using System.Collections.Generic;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The numbers of the sets.
    /// </summary>
    public interface ISetNumberProvider
    {
        /// <summary>
        /// The numbers of the sets there are, in order.
        /// </summary>
        IEnumerable<int> GetInUsedSetNumbers();
    }
}
