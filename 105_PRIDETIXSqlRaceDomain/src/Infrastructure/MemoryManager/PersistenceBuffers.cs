using PRIDETIX.SqlRace.Common.Extensions;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
	/// <summary>
	/// Used to avoid expensive array allocations when writing parts and deltas to storage.
	/// </summary>
	internal sealed class PersistenceBuffers: IDisposable
	{
		/// <summary>
		/// Two separate buffers so part data and deltas can be written in the same flush without
		/// overwriting each other.
		/// </summary>
		public PersistenceBuffers()
		{
			PartData = new PersistenceBuffer();
			DeltasData = new PersistenceBuffer();
		}

		public PersistenceBuffer DeltasData { get; }

		public PersistenceBuffer PartData { get; }

		public override string ToString()
		{
			return $"DeltasData: {DeltasData.Length}, PartData: {PartData.Length}";
		}

		public void Dispose()
		{
			PartData.SafeDispose();
			DeltasData.SafeDispose();
		}
	}
}
