using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

/// <summary>
///     Represents event data that carries the reason for a shutdown.
/// </summary>
public sealed class ShutdownEventArgs : EventArgs
{
    /// <summary>
    /// The reason is stored as given, with no null check.
    /// </summary>
    public ShutdownEventArgs(string reason)
    {
        this.Reason = reason;
    }

    public string Reason { get; }
}
