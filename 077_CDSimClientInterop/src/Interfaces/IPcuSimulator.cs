/*
 * Controls a native PCU simulator: its start and stop, polling, CAN input and frame rendering.
 */
using CDSimClient.Interop.Pcu;

namespace CDSimClient.Interop.Interfaces;

public interface IPcuSimulator : IDisposable
{
    bool IsStarted { get; }
    bool IsValid { get; }
    string? LastErrorMessage { get; }

    bool Poll(uint deadlineMs = 20);

    void Render(IGraphicsDetails graphicsDetails, string errorMessage, uint shiftLightsBits, PcuDashInfo pcuDashInfo);

    void SendCanMessage(byte port, uint id, ulong data, byte dlc);

    /// <summary>
    /// In PcuSimulator, Poll, SendCanMessage, WasFrameUpdated and the frame copy in Render do
    /// nothing until Start succeeds.
    /// </summary>
    void Start();
    void Stop(uint timeoutMs = 1000);
    bool WasFrameUpdated();
}
