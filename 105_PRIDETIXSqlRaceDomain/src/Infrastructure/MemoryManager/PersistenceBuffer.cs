/*
 * Holds a reusable byte array and a separate used length. The array starts at 1 MB by default and
 * only grows. After Dispose, Data and the Length setter throw.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
	/// <summary>
	/// Used to avoid expensive array allocations when writing parts and deltas to storage.
	/// </summary>
	internal sealed class PersistenceBuffer: IDisposable
	{
		private const int DefaultBufferCapacity = 1024 * 1024;

		private int length = 0;
		private byte[] data = null;

		public PersistenceBuffer() : this(DefaultBufferCapacity) { }

		public PersistenceBuffer(int capacity)
		{
			if (capacity < 1) throw new ArgumentOutOfRangeException(nameof(capacity));

			length = 0;
			data = new byte[capacity];
		}

		public int Length
		{
			get { return length; }
			set
			{
				if (data == null) throw new ObjectDisposedException(nameof(PersistenceBuffer));
				length = value;
			}
		}

		public byte[] Data
		{
			get
			{
				if (data == null) throw new ObjectDisposedException(nameof(PersistenceBuffer));
				return data;
			}
		}

		public void EnsureCapacity(int minLength)
		{
			var currentLength = Data.Length;

			if (minLength > currentLength)
			{
				var newLength = currentLength;
				// Doubles the size until it reaches minLength; for example, 1 MB with minLength 3
				// MB grows to 4 MB. Old contents are dropped and Length resets to 0.
				do
				{
					newLength *= 2;
				}
				while (newLength < minLength);

				data = new byte[newLength];
				length = 0;
			}
		}

		public override string ToString()
		{
			return $"Length: {Length}";
		}

		public void Dispose()
		{
			data = null;
			length = 0;
		}
	}
}
