namespace ZenteRix.Api.Recorders
{
    public static class RecorderStateExtensions
    {
        /// <summary>
        /// The data source state a recorder state shows as.
        /// </summary>
        public static DataSourceState GetRecorderDataSourceState(this RecorderState state)
        {
            switch (state)
            {
                case RecorderState.NotInitialised:
                    return DataSourceState.NotInitialised;
                case RecorderState.Recording:
                // Disconnected and Starting still count as recording here.
                case RecorderState.RecordingDisconnected:
                case RecorderState.ManualRecording:
                case RecorderState.AutoRecording:
                case RecorderState.Starting:
                    return DataSourceState.Recording;
                case RecorderState.RecordStopInProgress:
                    return DataSourceState.Stopping;
                // Any other state, including members later added to RecorderState, shows as Idle.
                default:
                    return DataSourceState.Idle;
            }
        }
    }
}
