using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace RENVINIX.SqlRace.Ssn2Splitter
{
	public class DbUtils
	{

        /// <summary>
        /// Build the SQLite insert command
        /// </summary>
        /// <param name="tableSchema"></param>
        /// <param name="sqLiteCommand"></param>
        /// <returns></returns>
        public static SQLiteCommand BuildSQLiteInsert(TableSchema tableSchema, SQLiteCommand sqLiteCommand)
        {
            // The trailer puts a comma after every column except the last, so both lists stay
            // valid SQL even for a single column.
            var columnSchemasCount = tableSchema.Columns.Count;
            var columns = new StringBuilder();
            var parameters = new StringBuilder();
            
            // Records each parameter name once it has been added to the command.
            Dictionary<string, string> parameterNames = new Dictionary<string, string>();

            for (var i = 0; i < columnSchemasCount; i++)
            {
                
                var cs = tableSchema.Columns[i];
                var trailer = i < (columnSchemasCount - 1) ? "," : string.Empty;

                // Parameter names replace any character that is not a letter, digit or underscore,
                // while the column list keeps the raw name in brackets, e.g. column "Lap Time"
                // gives [Lap Time] and @Lap_Time.
                string parameterName = String.Format("@{0}", GetNormalizedName(cs.ColumnName, parameterNames));
                columns.AppendFormat("[{0}]{1}", cs.ColumnName, trailer);
                parameters.AppendFormat("{0}{1}", parameterName, trailer);

                // The third argument is the source column, tying the parameter to the column by
                // name; no value is set here, so the caller must fill each parameter before
                // executing.
                sqLiteCommand.Parameters.Add( new SQLiteParameter(parameterName, GetDbTypeOfColumn(cs),
					cs.ColumnName));

                parameterNames.TryAdd(parameterName, parameterName);
            }

            // For table Foo with columns A and "B c" this yields INSERT INTO [Foo] ([A],[B c])
            // VALUES (@A,@B_c).
            sqLiteCommand.CommandText = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})",
                                                      tableSchema.TableName, columns.ToString(), parameters.ToString());

            sqLiteCommand.CommandType = CommandType.Text;
            return sqLiteCommand;
        }

        public static string BuildSQLiteTableQuery(TableSchema ts,
            long sessionId, string sessionKey, 
            List<long> configurationIds,
            List<long> applicationGroupIds,
            List<string> filestreamGuids)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT ");

			// These four tables are read with SELECT * instead of an explicit column list.
			List<string> specialQueryTableNames = new List<string>() { "BilinearMap", 
                                                                     "ConfigurationSetErrorDefinition" ,
                                                                     "ConfigurationSetEventDefinitionConversion",
                                                                     "LinearMap" };
			if (specialQueryTableNames.Contains(ts.TableName))
			{
				sql.Append(" * ");
			}
			else
			{
                // i holds the column count and j walks the columns, joining names with ", " and no
                // trailing separator; names are not bracketed here.
                for (int i = ts.Columns.Count, j = 0; j < i; j++)
                {
                    sql.Append(ts.Columns[j].ColumnName);
                    if (j < i - 1)
                    {
                        sql.Append(", ");
                    }
                }
            }

            sql.Append(" FROM " + ts.TableName);

            // For table Session with columns Id and Name and session 5 keyed by SessionId, the
            // result is "SELECT Id, Name FROM Session WHERE  SessionId = 5".
            sql.Append(whereClause(ts.TableName, sessionId, sessionKey, configurationIds, applicationGroupIds, filestreamGuids));

            return sql.ToString();
        }

        private static string whereClause(string tableName,
            long sessionId, string sessionKey,
            List<long> configurationIds,
            List<long> applicationGroupIds,
            List<string> filestreamGuids)
        {
            var sql = new StringBuilder();

            // The key sets on Splitter are checked in this order and only the first set containing
            // the table applies; a table in none of them gets no WHERE clause, so every row is
            // selected.
            if (Splitter.TablesKeyedBySessionId.Contains(tableName))
            {
                sql.AppendFormat(" WHERE  SessionId = {0}", sessionId);           
            }
            else if (Splitter.TablesKeyedBySessionKey.Contains(tableName))
            {
                // Single quotes are doubled inside the literal, e.g. O'B becomes 'O''B'; a null
                // key produces SessionKey = ''.
                sql.AppendFormat(" WHERE  SessionKey = '{0}'", sessionKey?.Replace("'", "''"));
            }
            else if (Splitter.TablesKeyedByConfigurationId.Contains(tableName))
            {
				// Ids are joined as bare numbers, e.g. [3, 7] gives IN (3, 7); an empty list gives
				// IN ().
				string configIdsClause = String.Join(", ", configurationIds.ConvertAll<string>(delegate (long n) { return n.ToString(); }));
				sql.AppendFormat(" WHERE  ConfigurationSetId IN ({0})", configIdsClause);   
            }
            else if (Splitter.TablesKeyedByApplicationGroupId.Contains(tableName))
            {
                string applicationGroupIdsClause = String.Join(", ", applicationGroupIds.ConvertAll<string>(delegate (long n) { return n.ToString(); }));
                sql.AppendFormat(" WHERE ApplicationGroupId IN ({0})", applicationGroupIdsClause);
            }
            else if (Splitter.TablesKeyedByFilestreamGuid.Contains(tableName))
            {
                // guids are embedded as text
                string filestreamGuidsClause = String.Join(", ", filestreamGuids.ConvertAll<string>(delegate (string n) { return "'" + n.ToString().Replace("'", "''") + "'"; }));
                // Each GUID string is quoted with its quotes doubled, e.g. two GUIDs give IN
                // ('g1', 'g2').
                sql.AppendFormat(" WHERE DataBlobGUID IN ({0})", filestreamGuidsClause);
            }

            return sql.ToString();
        }

        public static int CountRelevantRows(SQLiteConnection conn, string tableName,
            long sessionId, string sessionKey,
            List<long> configurationIds,
            List<long> applicationGroupIds,
            List<string> filestreamGuids)
		{
            StringBuilder sql = new StringBuilder();
			// Counts rows with the same filter that BuildSQLiteTableQuery appends, so the number
			// matches what that select returns.
			sql.Append($@"
                        SELECT 
                            count(*) as count
                        FROM 
                            {tableName}
                        ");

            sql.Append(whereClause(tableName, sessionId, sessionKey, configurationIds, applicationGroupIds, filestreamGuids));

			SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), conn);
			int count = 0;
			using (SQLiteDataReader reader = cmd.ExecuteReader())
			{
				// A count query returns one row; if no row is read the method returns 0.
				if (reader.Read())
				{
					count = reader.GetInt32(reader.GetOrdinal("count"));
				}
			}
			return count;
		}
		
		
        /// <summary>
        /// Cast a value to the correct type
        /// </summary>
        /// <param name="val"></param>
        /// <param name="columnSchema"></param>
        /// <returns></returns>
        internal static object CastValueForColumn(object val, ColumnSchema columnSchema)
        {
            // Database nulls become a CLR null rather than DBNull.
            if (val is DBNull)
                return null;

            // The target type comes from the declared column type, not from the runtime type of
            // the value.
            var dbType = GetDbTypeOfColumn(columnSchema);

            switch (dbType)
            {
                // Each case converts only the listed source types; any other value breaks out and
                // is returned unchanged at the end.
                case DbType.Int32:
                    if (val is short) return (Int32)(short)val;
                    if (val is byte) return (Int32)(byte)val;
                    if (val is Int64) return (Int32)(Int64)val;
                    // Explicit decimal-to-integer conversions drop the fraction and throw
                    // OverflowException when the value is out of range.
                    if (val is decimal) return (Int32)(decimal)val;
                    break;
                case DbType.Int16:
                    if (val is Int32) return (short)(Int32)val;
                    if (val is byte) return (short)(byte)val;
                    if (val is Int64) return (short)(Int64)val;
                    if (val is decimal) return (short)(decimal)val;
                    break;
                case DbType.Int64:
                    if (val is Int32) return (Int64)(Int32)val;
                    if (val is short) return (Int64)(short)val;
                    if (val is byte) return (Int64)(byte)val;
                    if (val is decimal) return (Int64)(decimal)val;
                    break;
                case DbType.Single:
                    if (val is double) return (float)(double)val;
                    if (val is decimal) return (float)(decimal)val;
                    break;
                case DbType.Double:
                    if (val is float) return (double)(float)val;
                    if (val is double) return (double)val;
                    if (val is decimal) return (double)(decimal)val;
                    break;
                case DbType.String:
					// A Guid bound to a string column is passed on as its default hyphenated text
					// form.
					if (val is Guid) return ((Guid)val).ToString();
					break;
                case DbType.Guid:
                    if (val is string) return (string)val;
                    if (val is byte[]) return (byte[])val;
                    break;
                // These types need no conversion and fall through to return the value as read.
                case DbType.Binary:
                case DbType.Byte:
                case DbType.Object:
                case DbType.Boolean:
                case DbType.DateTime:
                    break;
                // Any DbType not handled above is reported on the console and rejected with an
                // ArgumentException.
                default:
                    Console.WriteLine("argument exception - illegal database type");
                    throw new ArgumentException("Illegal database type [" + Enum.GetName(typeof(DbType), dbType) + "]");
            }
            return val;
        }
        internal static string CreateSQLiteConnectionString(string sqlitePath)
		{
			// The path is concatenated as is, e.g. "C:\x.ssn2" gives "Data
			// Source=C:\x.ssn2;dbengine=sqlite;".
			var str = "Data Source=" + sqlitePath + ";dbengine=sqlite;";
			return str;
		}

		internal static TableSchema CreateTableSchema(SQLiteConnection conn, string tableName)
		{
			var ts = new TableSchema();
			ts.TableName = tableName;
			ts.Columns = new List<ColumnSchema>();
			// table_info returns one row per column with its name, declared type, notnull flag and
			// default value text.
			var pragma = string.Format("pragma table_info({0})", tableName);

			using (var reader = new SQLiteCommand(pragma, conn).ExecuteReader())
			{
				while (reader.Read())
				{
					var idCell = reader["name"];
					// Rows with a null name are skipped and add no column.
					if (!(idCell is DBNull))
					{
						var colName = (string)reader["name"];
						idCell = reader["dflt_value"];
						string defValue;
						if (idCell is DBNull)
						{
							defValue = string.Empty;
						}
						else
						{
							defValue = ((string)idCell);
						}
						idCell = reader["notnull"];
						// notnull is read as a long; 0 means the column accepts nulls.
						bool nullable = (long)idCell == 0 ? true : false;

						string type = (string)reader["type"];
						// For columns declared exactly bit or int, the defaults ('False') and
						// ('True') become (0) and (1); the comparison is case-sensitive.
						if (type == "bit" || type == "int")
						{
							if (defValue == "('False')")
							{
								defValue = "(0)";
							}
							else if (defValue == "('True')")
							{
								defValue = "(1)";
							}
						}
						// Defaults are cleaned in two steps, e.g. "((42))" becomes "(42)" and
						// "'abc'" stays "'abc'"; a missing default is the empty string throughout.
						defValue = DbUtils.FixDefaultValueString(defValue);
						// Length is always 0 and IsIdentity always false, since neither is read
						// from table_info.
						ColumnSchema column = new ColumnSchema
						{
							ColumnName = colName,
							ColumnType = type,
							Length = 0,
							IsNullable = nullable,
							IsIdentity = false,
                            DefaultValue = AdjustDefaultValue(defValue)
						};
						ts.Columns.Add(column);
					}
				}
			}
			return ts;

		}
        

		/// <summary>
		/// Normalize the table or column name
		/// </summary>
		/// <param name="str"></param>
		/// <param name="names"></param>
		/// <returns></returns>
		public static string GetNormalizedName(string str, IDictionary<string, string> names)
		{
            // Each character that is not a letter, digit or underscore becomes one underscore, so
            // the length is kept, e.g. "Lap Time-1" gives "Lap_Time_1".
            var normalized = new StringBuilder(str.Length);
			for (var i = 0; i < str.Length; i++)
			{
				if (Char.IsLetterOrDigit(str[i]) || str[i] == '_')
				{
					normalized.Append(str[i]);
				}
				else
				{
					normalized.Append("_");
				}
			}
			return normalized.ToString();
		}
        
        private static string AdjustDefaultValue(string val)
        {
            if (string.IsNullOrEmpty(val))
                return val;

            // A default of the form (N'text') is reduced to its quoted part, e.g. (N'abc') gives
            // 'abc'; anything else is returned as given.
            var r = DefaultValueRx.Match(val);
            if (!r.Success)
                return val;
            return r.Groups[1].Value;
        }

        private static readonly Regex DefaultValueRx = new Regex(@"\(N(\'.*\')\)");

		private static string FixDefaultValueString(string colDefault)
		{
			var changed = false;
			var trimmed = colDefault.Trim();
			var first = -1;
			var last = -1;
			// first keeps the index of the first quote, and last ends on the last quote because
			// each later index is greater than the previous one.
			for (var i = 0; i < trimmed.Length; i++)
			{
				if (trimmed[i] == '\'' && first == -1)
				{
					first = i;
				}
				if (trimmed[i] == '\'' && first != -1 && i > last)
				{
					last = i;
				}
			}
			// With at least two quotes the result is everything from the first to the last quote,
			// e.g. " ('x') " gives 'x'.
			if (first != -1 && last > first)
			{
				return trimmed.Substring(first, (last - first) + 1);
			}
			// Otherwise all parentheses are removed, e.g. "((42))" gives "42".
			var sb = new StringBuilder();
			for (var i = 0; i < trimmed.Length; i++)
			{
				if (trimmed[i] != '(' && trimmed[i] != ')')
				{
					sb.Append(trimmed[i]);
					changed = true;
				}
			}
			// changed is set whenever any character was kept, so every non-empty result is wrapped
			// in one pair of parentheses, e.g. "7" becomes "(7)", while an empty input stays
			// empty.
			if (changed)
			{
				return "(" + sb + ")";
			}
			return sb.ToString();
		}
		/// <summary>
		/// Maps a declared column type, compared in lower case with the invariant culture, to the
		/// DbType used for parameters and value conversion; an unrecognised type throws
		/// ApplicationException naming it.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static DbType GetDbTypeOfColumn(ColumnSchema cs)
		{
			var type = cs.ColumnType.ToLower(CultureInfo.InvariantCulture);

			if (type == "tinyint")
			{
				return DbType.Byte;
			}
			else if (type == "int")
			{
				return DbType.Int32;
			}
			else if (type == "smallint")
			{
				return DbType.Int16;
			}
			else if (type == "bigint")
			{
				return DbType.Int64;
			}
			else if (type == "bit")
			{
				return DbType.Boolean;
			}
			else if (type == "nvarchar" || type == "nvchar" || type == "varchar" || type == "text" || type == "ntext" 
                || type.StartsWith("nvarchar", StringComparison.Ordinal)
                || type.StartsWith("nvchar", StringComparison.Ordinal)
                )
            {
				// Besides the exact names, prefixes catch sized forms such as nvarchar(50) or
				// nvchar(20).
				return DbType.String;
			}
			else if (type == "float")
			{
				return DbType.Double;
			}
			else if (type == "real")
			{
				return DbType.Single;
			}
			else if (type == "blob" ||
                type.StartsWith("blob", StringComparison.Ordinal)
            )
            {
				// The prefix also matches sized forms, e.g. blob(16).
				return DbType.Binary;
			}
			else if (type == "numeric")
			{
				return DbType.Double;
			}
			else if (type == "timestamp" || type == "datetime" || type == "datetime2" || type == "date" || type == "time")
			{
				return DbType.DateTime;
			}
			else if (type == "nchar" || type == "char" || type == "char(64)")
			{
				return DbType.String;
			}
			else if (type == "uniqueidentifier" || type == "guid")
			{
				// GUID columns are treated as text, so their values are bound as strings.
				return DbType.String;
			}
			else if (type == "xml")
			{
				return DbType.String;
			}
			else if (type == "sql_variant")
			{
				return DbType.Object;
			}
			else if (type == "integer")
			{
				// integer is mapped to Int64, which matches SQLite's 64-bit integer storage.
				return DbType.Int64;
			}
			else if (type == "")
			{
				// A column declared without a type reports an empty type string and is treated as
				// text.
				return DbType.String;
			}

			throw new ApplicationException("Illegal DB type found (" + type + ")");
		}
	}
}
