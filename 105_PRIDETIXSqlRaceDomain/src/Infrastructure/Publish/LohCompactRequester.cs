/*
 * Throttles requests to compact the large object heap: at most once per five seconds it sets the
 * runtime to compact the LOH on its next blocking full collection.
 */
using System;
using System.Runtime;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{

	internal class LohCompactRequester : ILohCompactRequester
	{
		private readonly TimeSpan timeBetweenRequest = TimeSpan.FromSeconds(5);
		private readonly object locker = new object();
		private DateTime lastRequest;

		public void RequestLohCompact()
		{
			lock (locker)
			{
				var now = DateTime.Now;
				if (now - lastRequest > timeBetweenRequest)
				{
					GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
					lastRequest = now;
				}
			}
		}
	}
}
