/*
 * Session info provider that also accepts recorder session info added by data source and session
 * key.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

internal interface IUsbSessionInfoProvider : ISessionInfoProvider
{
    void AddSessionInfo(string dataSource, string sessionKey, RecorderSessionInfo sessionInfo);
}
