/*
 * Holds a configuration set's hash together with its flags, both fixed once constructed.
 */
using System;
using SELNEVO.FFC.Configuration.Format;

namespace PRIDETIX.SqlRace.Domain
{
	public sealed class FastConfigurationSetAttributes
	{
		private readonly string hash;
		private readonly FastConfigFlags flags;

		public FastConfigurationSetAttributes(string hash, FastConfigFlags flags)
		{
			// A null hash is rejected; an empty string is accepted.
			if (hash == null)
			{
				throw new ArgumentNullException("hash");
			}
			this.hash = hash;
			this.flags = flags;
		}

		public string Hash
		{
			get { return hash; }
		}

		public FastConfigFlags Flags
		{
			get { return flags; }
		}
	}
}
