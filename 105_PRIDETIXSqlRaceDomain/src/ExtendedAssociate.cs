using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// This immutable class describes the the associated file, but with a lot more detail than an ordinary associate.
	/// </summary>
	public class ExtendedAssociate
	{
		public ExtendedAssociate(SessionKey sessionKey, string associateName, string associateGroup, int version)
		{
			this.SessionKey = sessionKey;
			this.AssociatedName = associateName;
			this.AssociateGroup = associateGroup;
			this.Version = version;
		}

		/// <summary>
		/// The associated session's ID.
		/// </summary>
		public SessionKey SessionKey { get; private set; }

		/// <summary>
		/// The associated session's name.
		/// </summary>
		public String AssociatedName { get; private set; }

		/// <summary>
		/// The associated session's version number.
		/// </summary>
		public int Version { get; private set; }

        /// <summary>
        /// The associated session's group name
        /// </summary>
        public string AssociateGroup { get; private set; }

        /// <summary>
		/// The session summary for the associate.
		/// </summary>
		public SessionSummary SessionSummary { get; set; }

		/// <summary>
		/// Returns the string representation of the associate.
		/// </summary>
		/// <returns>String representation of the associate.</returns>
		public override string ToString()
		{
			return String.Format( "SessionKey:{0}, AssociateName:{1}, Group:{2}, Version:{3}.", SessionKey, AssociatedName, AssociateGroup, Version );
		}

		/// <summary>
		/// Returns true iff the object passed in is both an <c>ExtendedAssociate</c> and is equal to this object.
		/// </summary>
		/// <param name="obj">Object to test against this one</param>
		/// <returns>True or false</returns>
		public override bool Equals( object obj )
		{
			var ass = obj as ExtendedAssociate;
			if( ass == null )
				return false;
			// SessionKey, AssociateGroup and Version take part in equality, but AssociatedName
			// does not, so associates that differ only in name are equal.
			return ass.SessionKey == SessionKey && ass.AssociateGroup == AssociateGroup && ass.Version == Version;
		}

		/// <summary>
		/// Get an integer "summary" of this extended associate.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Uses the same three fields as Equals so that equal associates hash alike. A null
			// group hashes to 0, and a null SessionKey throws.
			return (SessionKey.GetHashCode() * 397 ^ Version) * 397 ^ (AssociateGroup != null ? AssociateGroup.GetHashCode() : 0);
		}
	}

}
