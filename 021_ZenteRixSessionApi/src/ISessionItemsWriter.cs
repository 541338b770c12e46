using System.Collections.Generic;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// A wrapper of <c>IDictionary&lt;string, string></c><br></br>
    /// For convenience, <c>SessionItems</c> is subscribe to the Liskov principle. Any methods designed to accept a <c>IDictionary&lt;string, string></c>
    /// can accepts a <c>ISessionItemsWriter</c>
    /// </summary>
    public interface ISessionItemsWriter : IDictionary<string, string>
    {
        /// <summary>
        /// Whether there're metadata listed in SessionItems are written into the session 
        /// after the last call to CommitSessionItems
        /// </summary>
        bool HasModifiedSessionItems { get; }

        /// <summary>
        /// Write all the metadata listed in SessionItems into the session.
        /// NOTE: THIS IS AN INEFFICIENT OPERATION
        /// </summary>
        void CommitSessionItems();
    }
}
