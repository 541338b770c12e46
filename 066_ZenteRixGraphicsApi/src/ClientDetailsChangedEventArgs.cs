/*
 * Carries a ClientDetails snapshot to event handlers, along with a Handled flag that handlers may
 * set; this class never reads it.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api;

public sealed class ClientDetailsChangedEventArgs(ClientDetails clientDetails) : EventArgs
{
    private readonly ClientDetails clientDetails = clientDetails;

    public ClientDetails ClientDetails
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.clientDetails;
    }

    public bool Handled { get; set; }
}
