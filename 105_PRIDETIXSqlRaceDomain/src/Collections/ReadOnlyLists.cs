/*
 * Shares one empty read-only list per element type, so callers need not allocate a new one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIDETIX.SqlRace.Domain.Collections
{
	internal static class ReadOnlyLists<T>
	{
		public static readonly IReadOnlyList<T> Empty = new ReadOnlyCollection<T>(new List<T>(0));
	}
}
