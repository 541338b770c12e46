// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System.Threading;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions
{
    /// <summary>
    /// Entry to the support library: once initialised and started it hands out its module APIs;
    /// before that they are null.
    /// </summary>
    public interface ISupportLibApi
    {
        void Initialise();
        Task InitialiseAsync(CancellationToken cancellationToken);
        void Start();
        void Stop();
        IPacketReadingModuleApi GetReadingPacketApi();
        IEssentialsModuleApi GetEssentialsApi();
        ISessionManagementModuleApi GetSessionManagerApi();
        IDataFormatManagerModuleApi GetDataFormatManagerApi();
    }
}
