using System.Collections.Generic;
using System.ComponentModel;

namespace PRIDETIX.SqlRace.Domain;

/// <summary>
/// A parameter whose samples come from one or more channels, raising property change notifications
/// as they change.
/// </summary>
internal interface IChannelBasedParameter : IParameter, INotifyPropertyChanged
{
    /// <summary>
    /// Gets the channels.
    /// </summary>
    /// <value>The channels.</value>
    IReadOnlyList<IChannel> Channels { get; }

    /// <summary>
    /// Adds the channel.
    /// </summary>
    /// <param name="channel">The channel.</param>
    void AddChannel(IChannel channel);

    /// <summary>
    /// Applies the channel offset.
    /// </summary>
    /// <param name="channelOffset">The channel offset.</param>
    void ApplyChannelOffset(uint channelOffset);

    /// <summary>
    /// Merges the channels.
    /// </summary>
    /// <param name="channelsToMerge">The channels to merge.</param>
    void MergeChannels(IReadOnlyCollection<IChannel> channelsToMerge);

    /// <summary>
    /// Merges the channel ids.
    /// </summary>
    /// <param name="items">The items.</param>
    void MergeChannelIds(IReadOnlyCollection<uint> items);

    /// <summary>
    /// Sets the channels.
    /// </summary>
    /// <param name="newChannels">The new channels.</param>
    void SetChannels(IReadOnlyCollection<IChannel> newChannels);
}
