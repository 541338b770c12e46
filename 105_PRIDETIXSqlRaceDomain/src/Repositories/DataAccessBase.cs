using System;
using System.Data.SQLite;
using System.Data.SqlClient;

namespace PRIDETIX.SqlRace.Domain.Repositories
{
    internal abstract class DataAccessBase
    {
        protected DataAccessBase(string connectionString)
        {
            // Rejected up front so a missing connection string fails at construction rather than
            // on first use.
            this.ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
        }

        public string ConnectionString
        {
            get;
            set;
        }

        public T NumToEnum<T>(int number)
        {
            // Enum.ToObject accepts numbers with no defined member, so the result may be an
            // undeclared value.
            return (T)Enum.ToObject(typeof(T), number);
        }

        /// <summary>
        /// Provides error codes returned by SqlServer specific to the underlying cause
        /// </summary>
        protected enum KnownSqlServerErrorCodes : int
        {
            /// <summary>
            /// Both codes signal a duplicate key in SQL Server: 2627 for a unique constraint, 2601
            /// for a unique index.
            /// </summary>
            UniqueKeyConstraintViolation = 2627,
            DuplicateKeyConstraintViolation = 2601
        }

        /// <summary>
        /// Provides error codes returned by SQLite specific to the underlying cause
        /// </summary>
        protected enum KnownSqliteErrorCodes : int
        {
            /// <summary>
            /// SQLite reports 19 for constraint failures in general, not only unique keys.
            /// </summary>
            UniqueKeyConstraintViolation = 19
        }
    }
}
