/*
 * Wraps a string with ANSI, fixed-length and length options and adds it to an ADO.NET command as a
 * typed parameter, with the DbType chosen from the two flags.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper
{
    internal sealed class DbString
    {
        public DbString()
        {
            this.Length = -1;
        }

        public bool IsAnsi { get; set; }

        public bool IsFixedLength { get; set; }

        public int Length { get; set; }

        public string Value { get; set; }

        public void AddParameter(IDbCommand command, string name)
        {
            if (this.IsFixedLength && this.Length == -1)
            {
                throw new InvalidOperationException("If specifying IsFixedLength,  a Length must also be specified");
            }

            IDbDataParameter dataParameter = command.CreateParameter();
            dataParameter.ParameterName = name;
            dataParameter.Value = (object)this.Value ?? DBNull.Value;

            // When no Length is set, a non-null value of up to 4000 characters gets Size 4000 (for
            // example, "abc" gives 4000). A null value, or one longer than 4000 characters, keeps
            // Size -1.
            if (Length == -1 && this.Value != null && this.Value.Length <= 4000)
            {
                dataParameter.Size = 4000;
            }
            else
            {
                dataParameter.Size = this.Length;
            }

            dataParameter.DbType = this.IsAnsi ? (this.IsFixedLength ? DbType.AnsiStringFixedLength : DbType.AnsiString) : (this.IsFixedLength ? DbType.StringFixedLength : DbType.String);
            command.Parameters.Add(dataParameter);
        }
    }
}
