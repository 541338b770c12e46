/*
 * Declares two lookups of configuration by identifier: one reports whether it exists, the other
 * returns its ConfigData.
 */
using SELNEVO.RTA.Model.Config;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API
{
	public interface IRTAConfigClient
	{
		Task<bool> HasConfigAsync(string identifier, CancellationToken cancellationToken = default(CancellationToken));
		Task<ConfigData> FindConfigAsync(string identifier, CancellationToken cancellationToken = default(CancellationToken));
	}
}
