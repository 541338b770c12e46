/*
 * Declares one cancellable asynchronous call that fetches the service's ServiceInfo.
 */
using SELNEVO.RTA.Model;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API
{
	public interface IRTAServiceInfoClient
	{
		Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken = default(CancellationToken));
	}
}
