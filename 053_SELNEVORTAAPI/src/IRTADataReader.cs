using SELNEVO.RTA.Model.Data;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API
{
	/// <summary>
	/// This represents a pipe-like interface to an object which reads from a downloaded HTTP stream.
	/// This exists to allow large data sets to be read using an iterator, without loading everything
	/// into memory at the same time.
	/// 
	/// When the user is finished reading, the user should call Dispose() to tell the server that it
	/// can clean up the stream.
	/// </summary>
	public interface IRTADataReader<T> : IDisposable
	{
		/// <summary>
		/// Returns the next item from the open stream; callers read until done and must then
		/// dispose.
		/// </summary>
		Task<T> ReadAsync(CancellationToken cancellationToken = default(CancellationToken));
	}
}
