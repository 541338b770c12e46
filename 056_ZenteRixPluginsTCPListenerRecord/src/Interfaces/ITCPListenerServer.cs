/*
 * A disposable server that reports whether a client is currently connected.
 */
using System;

namespace ZenteRix.Plugins.TCPListenerRecorder.Interfaces
{
    public interface ITCPListenerServer : IDisposable
    {
        bool ClientConnected { get; }
    }
}
