using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Index;
using SELNEVO.RTA.Model.Metamodel;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API
{
	/// <summary>
	/// Finds, lists and searches sessions, folders and the properties they carry.
	/// </summary>
	public interface IRTASessionClient
	{
		/// <summary>
		/// Returns a list of SessionFolder objects, representing the children folders in the specified session list.
		/// </summary>
		Task<IList<SessionFolder>> GetSessionFoldersAsync(string parentFolder, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// Finds the metamodel for a subtree of folders, or the entire metamodel.
		/// </summary>
		/// <param name="folderSubtree">The subtree to retrieve, or null to retrieve everything.</param>
		Task<SessionMetamodel> GetSessionMetamodelAsync(string folderSubtree = null, SessionOptions options = null, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// This method is similar to GetSessionMetamodelAsync(), except it returns only the properties whose names
		/// match a string.
		/// </summary>
		/// <param name="partialMatch">A match against a substring of the property name.</param>
		/// <param name="folderSubtree">The folder to limit the search to, or null to search everything.</param>
		Task<IList<PropertySummary>> QuerySessionMetamodelAsync(string partialMatch, string folderSubtree = null, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// Lists all sessions in a specified folder subtree, in a paginated fashion.
		/// 
		/// You may pass null for the folder, which implies the root folder.
		/// </summary>
		Task<SessionsPage> ListSessionsAsync(string folderSubtree = null, IList<PropertySort> sort = null, int pageIndex = 0, int pageSize = 0, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// Lists all sessions matching the given criteria, in a paginated fashion.
		/// 
		/// You may pass null for the folder, which implies the root folder.
		/// </summary>
		Task<SessionsPage> QuerySessionsAsync(string query, string folderSubtree = null, IList<PropertySort> sort = null, int pageIndex = 0, int pageSize = 0, SessionOptions options = null, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// Session options select which properties are returned; null sends none.
		/// </summary>
		Task<Session> FindSessionAsync(string identity, SessionOptions options = null, CancellationToken cancellationToken = default(CancellationToken));
	}
}
