/*
 * Records the data channels and events subscribed on a stream, each with a task that completes
 * when its configuration is ready. The subscribe methods store entries and return the matching
 * subscription message, and MakeFullSubscription rebuilds one covering all of them. When data
 * arrives, the resolve methods find the subscription, await its task and return the local channel
 * offset. Data that was never subscribed raises RTADataException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using SELNEVO.RTA.API;
using SELNEVO.RTA.Model.Net.Stream;

namespace PRIDETIX.SqlRace.RTA.Planner;

internal sealed class StreamPlan
{
    private readonly ConcurrentDictionary<uint, (uint LocalChannelOffset, Task WaitForDataChannels)> subscribedDataChannels = new();
    private volatile Task? eventsConfig;
    private volatile bool subscribedEvents;

    public StreamSubscription SubscribeEvents(Task waitForConfig)
    {
        if (waitForConfig == null)
            throw new ArgumentNullException(nameof(waitForConfig));

        // The task is stored before the flag is set, so ResolveEventsAsync can find it once events
        // are subscribed.
        eventsConfig = waitForConfig;
        subscribedEvents = true;

        return new StreamSubscription {AllEvents = true};
    }

    public StreamSubscription SubscribeDataChannels(IList<uint> channelIds, uint localChannelOffset,
        Task waitForConfig)
    {
        foreach (var channelId in channelIds)
            subscribedDataChannels[channelId] = (localChannelOffset, WaitForDataChannels: waitForConfig);

        return new StreamSubscription {DataChannelIds = {channelIds}};
    }

    public StreamSubscription MakeFullSubscription()
    {
        return new StreamSubscription {DataChannelIds = {subscribedDataChannels.Keys}, AllEvents = subscribedEvents};
    }

    public async Task ResolveEventsAsync()
    {
        // The volatile field is read once into a local, so the null check and the await use the
        // same task.
        var wait = eventsConfig;

        if (wait == null)
            throw new RTADataException("RTA web socket sent events without subscription");

        await wait.ConfigureAwait(false);
    }

    public async Task<uint> ResolveLocalChannelOffsetAsync(uint channelId)
    {
        if (subscribedDataChannels.TryGetValue(channelId, out var cfg))
        {
            var (localChannelOffset, waitDataChannels) = cfg;

            await waitDataChannels.ConfigureAwait(false);

            return localChannelOffset;
        }

        throw new RTADataException($"RTA web socket sent channel {channelId} without subscription");
    }

    public async Task<uint> ResolveLocalChannelOffsetAsync(IList<uint> channelIds)
    {
        // The first subscribed channel in the list supplies the offset and the rest are not
        // checked: for [5, 7] with only 7 subscribed, the method returns channel 7's offset.
        foreach (var channelId in channelIds)
            if (subscribedDataChannels.TryGetValue(channelId, out var cfg))
            {
                var (localChannelOffset, waitDataChannels) = cfg;

                await waitDataChannels.ConfigureAwait(false);

                return localChannelOffset;
            }

        var channels = string.Join(", ", channelIds);

        throw new RTADataException($"RTA web socket sent channels [{channels}] without subscription");
    }
}
