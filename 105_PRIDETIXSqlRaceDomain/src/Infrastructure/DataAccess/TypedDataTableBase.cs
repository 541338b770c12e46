using System.Data;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    /// <summary>
    /// MinimumCapacity pre-sizes the row storage to the expected number of rows.
    /// </summary>
    public abstract class TypedDataTableBase<T> : DataTable
    {
        protected TypedDataTableBase(string name, int capacity) : base(name)
        {
            MinimumCapacity = capacity;
        }

        /// <summary>
        /// Adds a new row to the end of a DataRowCollection with the given field values.
        /// </summary>
        /// <param name="item">The item to insert.</param>
        public abstract void Add(T item);
    }
}
