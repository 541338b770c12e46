using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Loads the live session a recorder is recording into the composite session its mapping names.
    /// </summary>
    public interface ILiveSessionLoadManager
    {
        void LoadLiveSession(RecorderMappingModel recorderMapping, IRecorder recorder, bool isLineMonitoring);
    }
}
