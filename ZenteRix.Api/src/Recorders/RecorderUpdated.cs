using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A recorder's settings changed.
    /// </summary>
    public sealed class RecorderUpdated : SignalBase
    {
        /// <summary>
        /// Names the setting that changed, so a handler can ignore the settings it does not use.
        /// </summary>
        public RecorderUpdated(IRecorder recorder, string settingName)
        {
            Recorder = recorder;
            SettingName = settingName;
        }

        public IRecorder Recorder { get; }

        public string SettingName { get; }
    }
}
