/*
 * Treats two channels as equal when their Ids match and hashes by Id alone, so distinct objects
 * with one Id collapse to one key.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Collections
{
	internal class ChannelEqualityComparer : IEqualityComparer<IChannel>
	{
		public bool Equals(IChannel x, IChannel y)
		{
			return x.Id == y.Id;
		}

		public int GetHashCode(IChannel obj)
		{
			return obj.Id.GetHashCode();
		}
	}
}
