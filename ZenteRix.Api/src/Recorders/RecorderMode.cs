namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// How a composite session takes the session a recorder makes: streamed as it is recorded, or once stored.
    /// </summary>
    public enum RecorderMode
    {
        LoadSessionTransferredStreamedFromRecorder,
        LoadSessionTransferredStoredFromRecorder
    }
}
