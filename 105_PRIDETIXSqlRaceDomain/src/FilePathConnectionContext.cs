/*
 * Connection context for a session stored in a file, where the file path stands in as the
 * connection string. The engine is reported as none and the data source is empty. Server details
 * such as version, address and port are not available and throw.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
	internal class FilePathConnectionContext : ConnectionContextBase
	{
		private readonly string filePath;

		public FilePathConnectionContext(string filePath, bool isReadonly)
		{
			// Both null and empty paths are rejected here.
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentException("filePath cannot be null", "filePath");
			}

			this.filePath = filePath;
			IsReadonly = isReadonly;
		}

		public override string DataSource
		{
			get { return string.Empty; }
		}

		public override DbEngine DbEngine
		{
			get { return DbEngine.None; }
		}

		public override string ConnectionString
		{
			get { return filePath; }
		}

		public override string DatabaseVersion
		{
			get { throw new NotSupportedException(); }
		}

		public override string RemoteIpAddress
		{
			get { throw new NotSupportedException(); }
		}

		public override int PortNumber
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// The read-only flag is part of the key, so the same path opened read-only and writable
		/// yields two distinct contexts.
		/// </summary>
		public override string GetContextKey()
		{
			return string.Format("ConnectionString {0}, IsReadonly {1}", ConnectionString, IsReadonly);
		}
	}
}
