using System;
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    /// <summary>
    /// Set services client interface.
    /// </summary>
	[ComVisible(true)]
	[Guid("D8FB12DC-77AA-4A47-B77F-D8A32BAF278D")]
	public interface ISetServiceClient
	{
        /// <summary>
        /// Returns the details of a set.
        /// </summary>
        /// <param name="setId">Unique identifier for set.</param>
        /// <returns>Returns the set details.</returns>
        Set GetSet(ObjectId setId);

        /// <summary>
        /// Gets all the sessions in a set.
        /// </summary>
        /// <param name="setId">Unique identifier for set.</param>
        /// <returns>Returns all the sessions in a set.</returns>
        CompositeSession[] GetCompositeSessions(ObjectId setId);

        /// <summary>
        /// Renames the set.
        /// </summary>
        /// <param name="setId">Unique identifier for set.</param>
        /// <param name="name">The sets new name.</param>
        void RenameSet(ObjectId setId, string name);

        /// <summary>
        /// Removes the set.
        /// </summary>
        /// <param name="setId">Unique identifier for set.</param>
        void RemoveSet(ObjectId setId);

        /// <summary>
        /// Gets the primary session in set.
        /// </summary>
        /// <param name="setId">Unique identifier for set.</param>
        /// <returns>Returns the primary session in a set.</returns>
        CompositeSession GetPrimarySession(ObjectId setId);
	}
}
