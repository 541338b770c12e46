/*
 * Pairs a parent session's key with an ExtendedAssociate; both are set once in the constructor and
 * read-only from outside.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal class ParentChildAssociate
	{
		public ParentChildAssociate(SessionKey parentSessionKey, ExtendedAssociate extendedAssociate)
		{
			ParentSessionKey = parentSessionKey;
			ExtendedAssociate = extendedAssociate;
		}

		public SessionKey ParentSessionKey { get; private set; }
		public ExtendedAssociate ExtendedAssociate { get; private set; }
	}
}
