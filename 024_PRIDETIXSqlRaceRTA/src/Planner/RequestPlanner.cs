/*
 * Plans data requests for the sessions registered with it and keeps ledgers of what has already
 * been requested, so overlapping requests fetch only the parts no earlier request covers.
 * AddSession shifts each session's channel ids above those of earlier sessions and stores the
 * resulting bindings. The Plan methods turn a filter into per-session plans and pass them through
 * ProcessEventsRequestPlansAsync or ProcessSamplesRequestPlansAsync, which cut away ranges already
 * in a ledger and record what remains as active. Callers report the end of a plan through its
 * Complete or Cancel, which raise private events. The constructor's handlers then mark, trim,
 * split or drop the ledger entry, and any waiter blocked on still-active entries is woken to plan
 * again; lockObj guards all shared state.
 */
using SELNEVO.Configuration;
using SELNEVO.Configuration.Filter;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.RTA.Planner
{
    /// <summary>
    /// Owns both ledgers, the bindings and the id counter; each plan object holds a reference back
    /// to it so that its Complete and Cancel calls can raise the planner's private events.
    /// </summary>
    internal sealed class RequestPlanner
    {
        /// <summary>
        /// Single monitor guarding sessions, bindings, both ledgers, nextRequestId and
        /// channelHighWatermark; the event handlers and the plan-building lambdas also run under
        /// it.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Ledger of event requests in order of issue; ProcessEventsRequestPlansAsync scans it from
        /// the newest entry and appends the plans it returns as active records, and
        /// EventsRequestClosedHandler marks, trims or removes an entry when its plan closes.
        /// </summary>
        private readonly List<RequestRecord> eventsRequestLedger = new List<RequestRecord>();
        /// <summary>
        /// Same role for sample requests, with each record also scoped to a data source and a
        /// channel range set; SamplesRequestClosedHandler may replace one cancelled record with
        /// several per-bucket records at the same position.
        /// </summary>
        private readonly List<SamplesRequestRecord> samplesRequestLedger = new List<SamplesRequestRecord>();
        /// <summary>
        /// Identities of added sessions; Sessions hands out a copy rather than this set.
        /// </summary>
        private readonly HashSet<string> sessions = new HashSet<string>();
        /// <summary>
        /// Bindings of every added session, each wrapping a configuration whose channel ids carry
        /// that session's shift; every Plan method searches this list, and RemoveSession drops a
        /// session's entries.
        /// </summary>
        private readonly List<LocalConfigBinding> localConfigBindings = new List<LocalConfigBinding>();
        /// <summary>
        /// Counter for plan and record ids, incremented under lockObj for each new plan, copy or
        /// split record; close events find their ledger record by this id.
        /// </summary>
        private int nextRequestId;
        /// <summary>
        /// Highest channel id handed out so far after shifting, or null until a session with a
        /// channel range has been added; AddSession places each new session above it.
        /// </summary>
        private uint? channelHighWatermark;

        /// <summary>
        /// The ledger handlers are subscribed here, before any per-wait handler, so on each close
        /// they run first and the ledger is already updated when a waiter wakes and plans again.
        /// </summary>
        public RequestPlanner()
        {
            this.EventsRequestClosed += this.EventsRequestClosedHandler;
            this.SamplesRequestClosed += this.SamplesRequestClosedHandler;
        }

        /// <summary>
        /// Private events raised only by the nested plan classes' Complete and Cancel; nested
        /// classes may raise them because they are members of this class.
        /// </summary>
        private event EventHandler<EventsRequestClosedArgs> EventsRequestClosed;

        /// <summary>
        /// Raised by SamplesRequestPlan in the same way; the argument carries per-channel progress
        /// when a plan is cancelled part way.
        /// </summary>
        private event EventHandler<SamplesRequestClosedArgs> SamplesRequestClosed;

        public uint? MaxLocalChannelId => this.channelHighWatermark;

        /// <summary>
        /// Returns a snapshot taken under the lock, so callers can enumerate it while sessions are
        /// added or removed.
        /// </summary>
        public ISet<string> Sessions { get { lock (this.lockObj) { return new HashSet<string>(this.sessions); } } }

        /// <summary>
        /// Registers a session, shifts its configurations' channel ids so they do not collide with
        /// earlier sessions, and returns the new bindings, which are also kept for planning. Adding
        /// an identity already present keeps it once in the set but appends a second batch of
        /// bindings.
        /// </summary>
        public IList<LocalConfigBinding> AddSession(string sessionIdentity, IList<(SessionConfigBinding, Configuration)> configs)
        {
            if (sessionIdentity == null)
            {
                throw new ArgumentNullException(nameof(sessionIdentity));
            }
            if (configs == null)
            {
                throw new ArgumentNullException(nameof(configs));
            }
            lock (this.lockObj)
            {
                this.sessions.Add(sessionIdentity);

                // Based on the channel id ranges (not including overflow channels)
                // in the session's configurations, calculate the optimal channel
                // offset for the overall channel identity bounds:
                ChannelIdRange? masterBounds = null;
                // Configurations without a ChannelIdRange add nothing to the bounds here, but the
                // second loop still gives them a binding.
                foreach (var tuple in configs)
                {
                    var configBinding = tuple.Item1;
                    var config = tuple.Item2;
                    if (config.ChannelIdRange.HasValue)
                    {
                        var offset = configBinding.ChannelOffset;
                        // Adjust the channel bounds to account for the master configuration offset:
                        var bounds = config.ChannelIdRange.Value;
                        // Example: range [10, 20] with ChannelOffset 100 becomes [110, 120].
                        var offsetBounds = new ChannelIdRange(bounds.MinimumId + offset, bounds.MaximumId + offset);
                        // Extend the master bounds to include any channel ids in the configuration binding that fall outside the current bounds:
                        if (masterBounds.HasValue)
                        {
                            var mb = masterBounds.Value;
                            masterBounds = new ChannelIdRange(Math.Min(mb.MinimumId, offsetBounds.MinimumId), Math.Max(mb.MaximumId, offsetBounds.MaximumId));
                        }
                        else
                        {
                            masterBounds = offsetBounds;
                        }
                    }
                }
                uint minimumOffset = 0;
                // With no watermark yet (no earlier session had a range) or no bounds in this
                // session, the shift stays 0.
                if (masterBounds.HasValue && this.channelHighWatermark.HasValue)
                {
                    if (masterBounds.Value.MinimumId <= this.channelHighWatermark.Value)
                    {
                        // The shift moves the lowest id just past the watermark. Example:
                        // watermark 199 and bounds [0, 149] give a shift of 200, so ids become 200
                        // to 349. If the lowest id is already above the watermark, the shift stays
                        // 0.
                        minimumOffset = this.channelHighWatermark.Value - masterBounds.Value.MinimumId + 1u;
                    }
                }
                // When no configuration has a range, the watermark is left unchanged.
                if (masterBounds.HasValue)
                {
                    // Raise the high watermark to the highest channel id after applying the offset:
                    this.channelHighWatermark = masterBounds.Value.MaximumId + minimumOffset;
                }

                var bindings1 = new List<LocalConfigBinding>();
                foreach (var tuple in configs)
                {
                    var configBinding = tuple.Item1;
                    var config = tuple.Item2;
                    var offset = configBinding.ChannelOffset;
                    // Each configuration is wrapped with its own binding offset plus the
                    // session-wide shift, so ids seen through OffsetConfig are the shifted ones
                    // that the Plan methods match against.
                    var offsetConfiguration = new ChannelOffsetConfigurationFilter(config, offset + minimumOffset);
                    // The binding receives the raw offset and the shift as separate values.
                    bindings1.Add(new LocalConfigBinding(sessionIdentity, offsetConfiguration, offset, minimumOffset));
                }
                this.localConfigBindings.AddRange(bindings1);
                return bindings1;
            }
        }

        /// <summary>
        /// Removing an unknown identity changes nothing; ledger entries for the session are left in
        /// place.
        /// </summary>
        public void RemoveSession(string sessionIdentity)
        {
            if (sessionIdentity == null)
            {
                throw new ArgumentNullException(nameof(sessionIdentity));
            }
            lock (this.lockObj)
            {
                this.sessions.Remove(sessionIdentity);
                this.localConfigBindings.RemoveAll(lcb => lcb.SessionIdentity == sessionIdentity);
            }
        }

        /// <summary>
        /// Builds one events plan per distinct session that has a binding with event definitions,
        /// each over the filter's start and end, then has ProcessEventsRequestPlansAsync trim it
        /// against the ledger. The lambda is called under lockObj inside that method, which is why
        /// it can read the bindings and bump nextRequestId directly.
        /// </summary>
        public async Task<IList<IEventsRequestPlan>> PlanEventsRequestAsync(RTAEventsFilter filter, CancellationToken cancellationToken)
        {
            return await this.ProcessEventsRequestPlansAsync(() =>
            {
                // Distinct keeps a session with several event-bearing bindings down to a single
                // plan.
                return (from lcb in this.localConfigBindings where lcb.OffsetConfig.HasEventDefinitions select lcb.SessionIdentity)
                .Distinct()
                .Select(identity => new EventsRequestPlan(this.nextRequestId++, identity, filter.StartTime, filter.EndTime, this)).ToList();
            }, cancellationToken);
        }

        /// <summary>
        /// For each binding and each application name found in that binding's configuration, takes
        /// every channel of every parameter of that application, drops row data when the filter
        /// asks, and groups the channels by session, data source and LocalChannelOffset; each group
        /// becomes one samples plan over the filter's times.
        /// </summary>
        public async Task<IList<ISamplesRequestPlan>> PlanAppParametersRequestAsync(ICollection<string> appNames, RTAChannelFilter filter, CancellationToken cancellationToken)
        {
            return await this.ProcessSamplesRequestPlansAsync(() =>
            {
                // Channel ids enter the ranges as the shifted id minus the binding's
                // LocalChannelOffset, and that offset travels with the plan as the third key item.
                // Example: offset 200 and channel 205 put channel 5 in the range.
                return
                (from lcb in this.localConfigBindings
                 from appName in appNames
                 select new { lcb, appName }
                    into d
                 let app = d.lcb.OffsetConfig.FindApplicationByName(d.appName)
                 where app != null
                 from parameter in app.GetParameters()
                 from channel in d.lcb.OffsetConfig.FindChannelsByIds(parameter.ChannelIds).Values
                 where AllowChannel(channel, filter)
                 select new { d.lcb, d.appName, parameter, channel }
                    into d
                 group new ChannelRange(d.channel.Id - d.lcb.LocalChannelOffset) by new ValueTuple<string, ChannelDataSource, uint>(d.lcb.SessionIdentity, d.channel.DataSource, d.lcb.LocalChannelOffset)
                into groupedChannels
                 select new { key = groupedChannels.Key, groupedChannels }
                    into d
                 select new SamplesRequestPlan(this.nextRequestId++, d.key.Item1, d.key.Item2, ChannelRangeSet.Of(d.groupedChannels), filter.StartTime, filter.EndTime, d.key.Item3, this)).ToList();
                                    // Do not eliminate duplicates or we'll have to go multiple times over the data.
            }, cancellationToken);
        }

        /// <summary>
        /// Same grouping as the application variant, but parameters come straight from the
        /// identifiers through each binding's configuration, so an identifier known to several
        /// bindings yields channels under each of them.
        /// </summary>
        public async Task<IList<ISamplesRequestPlan>> PlanParametersRequestAsync(ICollection<string> parameterIdentifiers, RTAChannelFilter filter, CancellationToken cancellationToken)
        {
            return await this.ProcessSamplesRequestPlansAsync(() =>
            {
                return
                (from lcb in this.localConfigBindings
                 from parameter in lcb.OffsetConfig.FindParametersByIdentifiers(parameterIdentifiers)
                 from channel in lcb.OffsetConfig.FindChannelsByIds(parameter.ChannelIds).Values
                 where AllowChannel(channel, filter)
                 select new { lcb, parameter, channel }
                    into d
                 group new ChannelRange(d.channel.Id - d.lcb.LocalChannelOffset) by new ValueTuple<string, ChannelDataSource, uint>(d.lcb.SessionIdentity, d.channel.DataSource, d.lcb.LocalChannelOffset)
                into groupedChannels
                 select new { key = groupedChannels.Key, groupedChannels }
                    into d
                 select new SamplesRequestPlan(this.nextRequestId++, d.key.Item1, d.key.Item2, ChannelRangeSet.Of(d.groupedChannels), filter.StartTime, filter.EndTime, d.key.Item3, this)).ToList();
                // Do not eliminate duplicates or we'll have to go multiple times over the data.
            }, cancellationToken);
        }

        /// <summary>
        /// Looks for the first binding whose offset configuration's id range contains channelId and
        /// builds at most one plan from it. channelId is compared with the shifted range and then
        /// reduced by LocalChannelOffset; example: offset 200 and channelId 205 give a plan over
        /// channel 5.
        /// </summary>
        public async Task<IList<ISamplesRequestPlan>> PlanChannelRequestAsync(uint channelId, RTAChannelFilter filter, CancellationToken cancellationToken)
        {
            return await this.ProcessSamplesRequestPlansAsync(() =>
            {
                var plans = new List<SamplesRequestPlan>();
                foreach (var lcb in this.localConfigBindings)
                {
                    var config = lcb.OffsetConfig;
                    var channelIdRange = config.ChannelIdRange;
                    if (channelIdRange.HasValue
                        && channelId >= channelIdRange.Value.MinimumId
                        && channelId <= channelIdRange.Value.MaximumId)
                    {
                        var channel = config.FindChannelById(channelId);
                        // Exclude row data if requested:
                        if (!AllowChannel(channel, filter))
                        {
                            // The search stops here as well, so a filtered-out channel gives an
                            // empty list rather than a match in a later binding.
                            break;
                        }
                        plans.Add(new SamplesRequestPlan(this.nextRequestId++, lcb.SessionIdentity, channel.DataSource, ChannelRangeSet.Of(new ChannelRange(channelId - lcb.LocalChannelOffset)), filter.StartTime, filter.EndTime, lcb.LocalChannelOffset, this));
                        break;
                    }
                }
                return plans;
            }, cancellationToken);
        }

        /// <summary>
        /// Looks the given ids up in every binding's configuration, so an id present in several
        /// bindings contributes to each; grouping into one plan per session, data source and
        /// LocalChannelOffset matches the other samples planners.
        /// </summary>
        public async Task<IList<ISamplesRequestPlan>> PlanChannelsRequestAsync(IList<uint> channelIds, RTAChannelFilter filter, CancellationToken cancellationToken)
        {
            return await this.ProcessSamplesRequestPlansAsync(() =>
            {
                return
                (from lcb in this.localConfigBindings
                 from channel in lcb.OffsetConfig.FindChannelsByIds(channelIds).Values
                 where AllowChannel(channel, filter)
                 select new { lcb, channel }
                    into d
                 group new ChannelRange(d.channel.Id - d.lcb.LocalChannelOffset) by new ValueTuple<string, ChannelDataSource, uint>(d.lcb.SessionIdentity, d.channel.DataSource, d.lcb.LocalChannelOffset)
                into groupedChannels
                 select new { key = groupedChannels.Key, groupedChannels }
                    into d
                 select new SamplesRequestPlan(this.nextRequestId++, d.key.Item1, d.key.Item2, ChannelRangeSet.Of(d.groupedChannels), filter.StartTime, filter.EndTime, d.key.Item3, this)).ToList();
                    // Do not eliminate duplicates or we'll have to go multiple times over the data.
            }, cancellationToken);
        }

        /// <summary>
        /// Loops until it can return: builds the plans, subtracts ledger coverage, then either
        /// records and returns what remains or waits for the active requests that cover everything
        /// to close and tries again against the updated ledger. Cancelling the token cancels the
        /// wait, so the await throws instead of returning.
        /// </summary>
        private async Task<IList<IEventsRequestPlan>> ProcessEventsRequestPlansAsync(Func<List<EventsRequestPlan>> planFunc, CancellationToken cancellationToken)
        {
            // Plans are built on the first pass only; later passes reuse them, so their request
            // ids stay the same across retries.
            List<EventsRequestPlan> initialPlans = null;
            while (true)
            {
                // Both are fresh on each pass: tcs is what the wait awaits, and activeRequestIds
                // holds the active records this pass found covering the request.
                var tcs = new TaskCompletionSource<bool>();
                var activeRequestIds = new HashSet<int>();
                using (cancellationToken.Register(() => tcs.TrySetCanceled()))
                {
                    // Removes closed ids this pass depends on; it wakes the waiter once all have
                    // closed, or at the first cancellation, since a cancelled request can leave
                    // part of the range uncovered and the plans must be cut again.
                    EventHandler<EventsRequestClosedArgs> eventHandler = (sender, args) =>
                    {
                        lock (this.lockObj)
                        {
                            if (activeRequestIds.Remove(args.RequestId))
                            {
                                if (args.Cancelled || activeRequestIds.Count == 0)
                                {
                                    tcs.TrySetResult(true);
                                }
                            }
                        }
                    };
                    // Subscribing before the scan means a close after the scan still reaches this
                    // handler, which must wait for the lock until activeRequestIds is filled; a
                    // close before the scan is already in the ledger.
                    this.EventsRequestClosed += eventHandler;
                    try
                    {
                        lock (this.lockObj)
                        {
                            // planFunc runs inside the lock, on the first pass only.
                            var plans = initialPlans ?? (initialPlans = planFunc());
                            // Determine if any of the requested data already exists as represented in the ledger.
                            // Count backwards, so we always have the latest ledger entry in mind.
                            for (int i = this.eventsRequestLedger.Count - 1; i >= 0 && plans.Count > 0; i--)
                            {
                                // Each record for the same session splits every plan into the part
                                // before and the part after its range; the overlap is dropped as
                                // already requested. Example: plan [0, 100] against record [20,
                                // 50] becomes [0, 19] and [51, 100], each with a new id. A null
                                // plan start or end counts as open, because lifted comparisons
                                // with null are false.
                                var record = this.eventsRequestLedger[i];
                                var updatedPlans = new List<EventsRequestPlan>(plans.Count);
                                foreach (var plan in plans)
                                {
                                    if (plan.SessionIdentity == record.SessionIdentity)
                                    {
                                        // The left part is needed when the plan starts before the
                                        // record or has no start; a record without a start covers
                                        // everything to its left.
                                        if (!(plan.StartTime >= record.StartTime) && record.StartTime.HasValue)
                                        {
                                            if (plan.EndTime < record.StartTime)
                                            {
                                                // The plan lies entirely to the "left" of the ledgered region:
                                                updatedPlans.Add(plan);
                                                continue;
                                            }
                                            if (record.StartTime > 0)
                                            {
                                                // Add a plan that covers the region to the "left" of ledgered region:
                                                updatedPlans.Add(plan.Copy(this.nextRequestId++, plan.StartTime, record.StartTime - 1));
                                            }
                                            // else: StartTime = 0, there is no portion to the "left" of ledgered region.
                                        }
                                        // Mirror of the left case: a record without an end covers
                                        // everything to its right. One plan can yield both a left
                                        // and a right piece.
                                        if (!(plan.EndTime <= record.EndTime) && record.EndTime.HasValue)
                                        {
                                            if (plan.StartTime > record.EndTime)
                                            {
                                                // The plan lies entirely to the "right" of the ledgered region:
                                                updatedPlans.Add(plan);
                                                continue;
                                            }
                                            if (record.EndTime < long.MaxValue)
                                            {
                                                // Add a plan that covers the region to the "right" of ledgered region:
                                                updatedPlans.Add(plan.Copy(this.nextRequestId++, record.EndTime + 1, plan.EndTime));
                                            }
                                            // else: EndTime = long.MaxValue, there is no portion to the "right" of ledgered region.
                                        }
                                        // Reached only when the plan overlaps the record; if that
                                        // record is still running, its id is kept so the method
                                        // can wait on it should nothing else remain. The overlap
                                        // is dropped whether or not the record is active.
                                        if (record.Active)
                                        {
                                            activeRequestIds.Add(record.RequestId);
                                        }
                                    }
                                    else
                                    {
                                        // Plans for other sessions pass through untouched.
                                        updatedPlans.Add(plan);
                                    }
                                }
                                // Older records then cut the pieces left over by newer ones.
                                plans = updatedPlans;
                            }
                            // Return the remaining plans unless nothing remains and active requests are still collecting the data:
                            if (plans.Count > 0 || activeRequestIds.Count == 0)
                            {
                                // Remaining plans are entered as active before returning, so later
                                // planning treats their ranges as taken; if some plans remain,
                                // this returns without waiting on active records.
                                this.eventsRequestLedger.AddRange(plans.Select(plan => new RequestRecord(plan.RequestId, plan.SessionIdentity, plan.StartTime, plan.EndTime)));
                                return new List<IEventsRequestPlan>(plans);
                            }
                        }
                        // Reached only when everything is covered by requests still running; the
                        // await happens outside the lock so their close events can take it. On
                        // cancellation this throws, and the finally unsubscribes either way.
                        await tcs.Task;
                    }
                    finally
                    {
                        this.EventsRequestClosed -= eventHandler;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the newest ledger record with the closed id; unknown ids are ignored. Completion
        /// keeps the range and marks it inactive. Cancellation with a latest time trims the end to
        /// that time, for example [0, 100] closed at 40 becomes [0, 40]; without one the record is
        /// removed so its range is requested again by later plans.
        /// </summary>
        private void EventsRequestClosedHandler(object sender, EventsRequestClosedArgs args)
        {
            var requestId = args.RequestId;
            lock (this.lockObj)
            {
                for (int i = this.eventsRequestLedger.Count - 1; i >= 0; i--)
                {
                    var record = this.eventsRequestLedger[i];
                    if (record.RequestId == requestId)
                    {
                        if (!args.Cancelled)
                        {
                            // Mark as completed:
                            this.eventsRequestLedger[i] = new RequestRecord(record.RequestId, record.SessionIdentity, record.StartTime, record.EndTime, false);
                        }
                        else
                        {
                            if (args.LatestTime.HasValue)
                            {
                                // If any events have been collected, update the record to cover the range up to and including
                                // the collected events on the assumption that no other events exist after that time for this session.
                                this.eventsRequestLedger[i] = new RequestRecord(record.RequestId, record.SessionIdentity, record.StartTime, args.LatestTime, false);
                            }
                            else
                            {
                                // Otherwise, the request must be removed since nothing in the requested range has been collected yet.
                                this.eventsRequestLedger.RemoveAt(i);
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same loop, wait and retry scheme as the events version, but a record only affects plans
        /// with the same session and data source, and coverage is judged per channel set as well as
        /// per time.
        /// </summary>
        private async Task<IList<ISamplesRequestPlan>> ProcessSamplesRequestPlansAsync(Func<List<SamplesRequestPlan>> planFunc, CancellationToken cancellationToken)
        {
            List<SamplesRequestPlan> initialPlans = null;
            while (true)
            {
                var tcs = new TaskCompletionSource<bool>();
                var activeRequestIds = new HashSet<int>();
                using (cancellationToken.Register(() => tcs.TrySetCanceled()))
                {
                    EventHandler<SamplesRequestClosedArgs> eventHandler = (sender, args) =>
                    {
                        lock (this.lockObj)
                        {
                            if (activeRequestIds.Remove(args.RequestId))
                            {
                                if (args.Cancelled || activeRequestIds.Count == 0)
                                {
                                    tcs.TrySetResult(true);
                                }
                            }
                        }
                    };
                    this.SamplesRequestClosed += eventHandler;
                    try
                    {
                        lock (this.lockObj)
                        {
                            var plans = initialPlans ?? (initialPlans = planFunc());
                            // Determine if any of the requested data already exists as represented in the ledger.
                            // Count backwards, so we always have the latest ledger entry in mind.
                            for (int i = this.samplesRequestLedger.Count - 1; i >= 0 && plans.Count > 0; i--)
                            {
                                // Example: plan channels 1 to 10 over [0, 100] against record
                                // channels 1 to 5 over [20, 50] becomes channels 1 to 10 over [0,
                                // 19], channels 6 to 10 over [20, 50] and channels 1 to 10 over
                                // [51, 100], each with a new id.
                                var record = this.samplesRequestLedger[i];
                                var updatedPlans = new List<SamplesRequestPlan>(plans.Count);
                                foreach (var plan in plans)
                                {
                                    if (plan.SessionIdentity == record.SessionIdentity
                                        && plan.DataSource == record.DataSource)
                                    {
                                        // Check to see if some or none of the plan's channels already exist in the ledger:
                                        var remainingChannelRanges = plan.ChannelRanges.Subtract(record.ChannelRanges);
                                        if (remainingChannelRanges != plan.ChannelRanges)
                                        {
                                            if (!(plan.StartTime >= record.StartTime) && record.StartTime.HasValue)
                                            {
                                                if (plan.EndTime < record.StartTime)
                                                {
                                                    // The plan lies entirely to the "left" of the ledgered region:
                                                    updatedPlans.Add(plan);
                                                    continue;
                                                }
                                                if (record.StartTime > 0)
                                                {
                                                    // Add a plan that covers the region to the "left" of ledgered region:
                                                    updatedPlans.Add(plan.Copy(this.nextRequestId++, plan.ChannelRanges, plan.StartTime, record.StartTime - 1));
                                                }
                                                // else: StartTime = 0, there is no portion to the "left" of ledgered region.
                                            }
                                            // Add a plan that covers the non-ledgered channels within the ledgered region:
                                            if (!remainingChannelRanges.IsEmpty
                                                && !(plan.StartTime > record.EndTime)
                                                && !(plan.EndTime < record.StartTime))
                                            {
                                                // The overlap is the intersection of the two time
                                                // ranges, with a missing bound on one side falling
                                                // back to the other: plan [0, 100] and record [20,
                                                // 50] give [20, 50]; a record with no start and a
                                                // plan starting at 30 give a start of 30.
                                                var overlapStart = record.StartTime.HasValue && !(plan.StartTime > record.StartTime) ? record.StartTime : plan.StartTime;
                                                var overlapEnd = record.EndTime.HasValue && !(plan.EndTime < record.EndTime) ? record.EndTime : plan.EndTime;
                                                updatedPlans.Add(plan.Copy(this.nextRequestId++, remainingChannelRanges, overlapStart, overlapEnd));
                                            }
                                            if (!(plan.EndTime <= record.EndTime) && record.EndTime.HasValue)
                                            {
                                                if (plan.StartTime > record.EndTime)
                                                {
                                                    // The plan lies entirely to the "right" of the ledgered region:
                                                    updatedPlans.Add(plan);
                                                    continue;
                                                }
                                                if (record.EndTime < long.MaxValue)
                                                {
                                                    // Add a plan that covers the region to the "right" of ledgered region:
                                                    updatedPlans.Add(plan.Copy(this.nextRequestId++, plan.ChannelRanges, record.EndTime + 1, plan.EndTime));
                                                }
                                                // else: EndTime = long.MaxValue, there is no portion to the "right" of ledgered region.
                                            }
                                            // As for events, an active overlapping record's id is
                                            // kept so the method can wait on it if no plan
                                            // remains.
                                            if (record.Active)
                                            {
                                                activeRequestIds.Add(record.RequestId);
                                            }
                                        }
                                        else
                                        {
                                            updatedPlans.Add(plan);
                                        }
                                    }
                                    else
                                    {
                                        updatedPlans.Add(plan);
                                    }
                                }
                                plans = updatedPlans;
                            }
                            // Return the remaining plans unless nothing remains and active requests are still collecting the data:
                            if (plans.Count > 0 || activeRequestIds.Count == 0)
                            {
                                // Each remaining plan is entered with its data source and channel
                                // set, active until closed.
                                this.samplesRequestLedger.AddRange(plans.Select(plan => new SamplesRequestRecord(plan.RequestId, plan.SessionIdentity, plan.DataSource, plan.ChannelRanges, plan.StartTime, plan.EndTime)));
                                return new List<ISamplesRequestPlan>(plans);
                            }
                        }
                        // Same wait as the events version: only when everything is covered by
                        // running requests, outside the lock, and throwing on cancellation.
                        await tcs.Task;
                    }
                    finally
                    {
                        this.SamplesRequestClosed -= eventHandler;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the newest record with the closed id. Completion marks it inactive. On
        /// cancellation the record is removed when the args carry no earliest time or no
        /// per-channel times; otherwise a single-channel record is trimmed to that channel's latest
        /// time, and a multi-channel record is replaced by up to five inactive records that group
        /// channels by how far they got.
        /// </summary>
        private void SamplesRequestClosedHandler(object sender, SamplesRequestClosedArgs args)
        {
            var requestId = args.RequestId;
            lock (this.lockObj)
            {
                for (int i = this.samplesRequestLedger.Count - 1; i >= 0; i--)
                {
                    var record = this.samplesRequestLedger[i];
                    if (record.RequestId == requestId)
                    {
                        if (!args.Cancelled)
                        {
                            // Mark as completed:
                            this.samplesRequestLedger[i] = new SamplesRequestRecord(record.RequestId, record.SessionIdentity, record.DataSource, record.ChannelRanges, record.StartTime, record.EndTime, false);
                        }
                        else
                        {
                            // If no channels have been collected (no events are present),
                            // or the latest time is null, the request must be removed since nothing in the requested range has been fully collected yet.
                            if (!args.EarliestChannelTime.HasValue || args.LatestChannelTimes.Count == 0)
                            {
                                this.samplesRequestLedger.RemoveAt(i);
                            }
                            else
                            {
                                if (record.ChannelRanges.ChannelIdCount == 1)
                                {
                                    // The dictionary must hold this exact channel id; other keys
                                    // leave nothing to keep, and the record is removed.
                                    var channelId = record.ChannelRanges.ChannelIds().Single();
                                    if (args.LatestChannelTimes.TryGetValue(channelId, out var latestTime))
                                    {
                                        // If a single channel was collected, update the record to cover the range up to and including
                                        // all the collected samples on the assumption that no other samples exist after that time.
                                        this.samplesRequestLedger[i] = new SamplesRequestRecord(record.RequestId, record.SessionIdentity, record.DataSource, record.ChannelRanges, record.StartTime, latestTime, false);
                                    }
                                    else
                                    {
                                        // If not channels were collected, we have to remove the record:
                                        this.samplesRequestLedger.RemoveAt(i);
                                    }
                                }
                                else
                                {
                                    // EarliestChannelTime has a value here because the branch
                                    // above removes the record otherwise.
                                    var earliestTimestamp = args.EarliestChannelTime!.Value;
                                    var latestTimestamp = args.LatestChannelTimes.Values.Max();
                                    // A missing record bound falls back to the earliest or latest
                                    // collected time, so the bucket edges are always computed from
                                    // concrete numbers.
                                    var startTime = record.StartTime ?? earliestTimestamp;
                                    var endTime = record.EndTime ?? latestTimestamp;
                                    // Group the channels into a few time buckets so as not to be too performance heavy
                                    const int bucketCounts = 5;
                                    var buckets = new List<(uint, long)>[bucketCounts];
                                    for (int idx = 0; idx < buckets.Length; idx++)
                                    {
                                        buckets[idx] = new List<(uint, long)>();
                                    }
                                    // The step is a fifth of the span but at least 1000000000;
                                    // example: span 0 to 10000000000 gives a step of 2000000000.
                                    long step = Math.Max(1000000000L, (endTime - startTime) / bucketCounts);
                                    var steps = new long[bucketCounts - 1];
                                    var bucketStep = endTime;
                                    // Edges are laid backwards from endTime: with endTime
                                    // 10000000000 and step 2000000000 they become 2000000000,
                                    // 4000000000, 6000000000 and 8000000000. When the floor
                                    // applies to a short span, the lower edges fall before
                                    // startTime and those buckets stay empty.
                                    for (int idt = steps.Length - 1; idt >= 0; idt--)
                                    {
                                        bucketStep -= step;
                                        steps[idt] = bucketStep;
                                    }

                                    foreach (var kvp in args.LatestChannelTimes)
                                    {
                                        var channelId = kvp.Key;
                                        var time = kvp.Value;
                                        // Each channel goes to the first bucket whose edge its
                                        // latest time is below; a time at or past the last edge
                                        // goes to the fifth bucket, index steps.Length. With the
                                        // edges above, 3000000000 lands in bucket 1 and 9000000000
                                        // in bucket 4.
                                        int index = 0;

                                        // Assign current channel id and time offset to one of the five buckets
                                        for (; index < steps.Length; index++)
                                        {
                                            bucketStep = steps[index];
                                            if (time < bucketStep)
                                            {
                                                buckets[index].Add((channelId, time));
                                                break;
                                            }
                                        }

                                        if (index == steps.Length)
                                        {
                                            buckets[index].Add((channelId, time));
                                        }
                                    }

                                    // Each non-empty bucket becomes an inactive record for its
                                    // channels, from the original start up to the smallest latest
                                    // time in that bucket, so it claims only the span every
                                    // channel in it reached. Channels of the original record
                                    // missing from the dictionary fall in no bucket and count as
                                    // not collected.
                                    var records = buckets
                                        .Where(bucket => bucket.Count > 0)
                                        .Select(bucket => new
                                        {
                                            bucket,
                                            channelRanges = ChannelRangeSet.Of(bucket.Select(ct => new ChannelRange(ct.Item1)))
                                        })
                                        .Select(d => new
                                        {
                                            d.channelRanges,
                                            minBucketTime = d.bucket.Min(ct => ct.Item2)
                                        })
                                        .Select(d => new SamplesRequestRecord(this.nextRequestId++, record.SessionIdentity, record.DataSource, d.channelRanges, record.StartTime, d.minBucketTime, false));

                                    // The new records take the original's position; the query is
                                    // lazy, so their ids are drawn as InsertRange enumerates it,
                                    // still under the lock.
                                    this.samplesRequestLedger.RemoveAt(i);
                                    this.samplesRequestLedger.InsertRange(i, records);
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Drops a channel only when the filter sets ExcludeRowData and the channel's source is
        /// RowData; every other channel passes.
        /// </summary>
        private static bool AllowChannel(Channel channel, RTAChannelFilter filter)
        {
            return !filter.ExcludeRowData || channel.DataSource != ChannelDataSource.RowData;
        }

        /// <summary>
        /// Ledger entry for an events request: session, time range with null meaning open on that
        /// side, and whether the request is still running. It is immutable; the handlers replace
        /// entries instead of editing them.
        /// </summary>
        private class RequestRecord
        {
            public RequestRecord(int requestId, string sessionIdentity, long? startTime, long? endTime, bool active = true)
            {
                this.RequestId = requestId;
                this.SessionIdentity = sessionIdentity;
                this.StartTime = startTime;
                this.EndTime = endTime;
                this.Active = active;
            }

            public int RequestId { get; }

            public string SessionIdentity { get; }

            public long? StartTime { get; }

            public long? EndTime { get; }

            public bool Active { get; }
        }

        /// <summary>
        /// Adds the data source and channel set, so coverage is tracked per channel as well as per
        /// time.
        /// </summary>
        private sealed class SamplesRequestRecord : RequestRecord
        {
            public SamplesRequestRecord(int requestId, string sessionIdentity, ChannelDataSource dataSource, ChannelRangeSet channelRanges, long? startTime, long? endTime, bool active = true)
                : base(requestId, sessionIdentity, startTime, endTime, active)
            {
                this.DataSource = dataSource;
                this.ChannelRanges = channelRanges;
            }

            public ChannelDataSource DataSource { get; }

            public ChannelRangeSet ChannelRanges { get; }
        }

        /// <summary>
        /// Base of the plans handed to callers; Complete and Cancel report the end of a plan back
        /// to the planner through its private events, which update the ledger and wake waiters.
        /// </summary>
        private abstract class RequestPlan : IRequestPlan
        {
            protected RequestPlan(int requestId, string sessionIdentity, long? startTime, long? endTime)
            {
                this.RequestId = requestId;
                this.SessionIdentity = sessionIdentity;
                this.StartTime = startTime;
                this.EndTime = endTime;
            }

            public int RequestId { get; }

            public string SessionIdentity { get; }

            public long? StartTime { get; }  // Null means "TimeSpan of Zero" generally

            public long? EndTime { get; }  // Null means "MaxValue" generally

            public abstract void Complete();

            public abstract void Cancel();

            public override string ToString()
            {
                return $"{nameof(this.RequestId)}: {this.RequestId}, {nameof(this.SessionIdentity)}: {this.SessionIdentity}, {nameof(this.StartTime)}: {this.StartTime}, {nameof(this.EndTime)}: {this.EndTime}";
            }
        }

        /// <summary>
        /// The plain Cancel makes the handler drop the ledger entry, while Cancel(latestTime) keeps
        /// it up to that time.
        /// </summary>
        private class EventsRequestPlan : RequestPlan, IEventsRequestPlan
        {
            private readonly RequestPlanner planner;

            public EventsRequestPlan(int requestId, string sessionIdentity, long? startTime, long? endTime, RequestPlanner planner)
                : base(requestId, sessionIdentity, startTime, endTime)
            {
                this.planner = planner;
            }

            public override void Complete()
            {
                this.planner.EventsRequestClosed?.Invoke(this, new EventsRequestClosedArgs(this.RequestId, false));
            }

            public override void Cancel()
            {
                this.planner.EventsRequestClosed?.Invoke(this, new EventsRequestClosedArgs(this.RequestId, true));
            }

            public void Cancel(long latestTime)
            {
                this.planner.EventsRequestClosed?.Invoke(this, new EventsRequestClosedArgs(this.RequestId, true, latestTime));
            }

            /// <summary>
            /// Copies keep the session and planner but take a new id and times, so each split piece
            /// gets its own ledger record.
            /// </summary>
            internal EventsRequestPlan Copy(int requestId, long? startTime, long? endTime)
            {
                return new EventsRequestPlan(requestId, this.SessionIdentity, startTime, endTime, this.planner);
            }

            public override string ToString()
            {
                return "Events Request Plan: " + base.ToString();
            }
        }

        /// <summary>
        /// Cancel with earliest time and per-channel latest times lets the handler keep partial
        /// coverage; the plain Cancel leaves both null, so the entry is removed.
        /// </summary>
        private sealed class SamplesRequestPlan : RequestPlan, ISamplesRequestPlan
        {
            private readonly RequestPlanner planner;

            public SamplesRequestPlan(int requestId, string sessionIdentity, ChannelDataSource dataSource, ChannelRangeSet channelRanges, long? startTime, long? endTime, uint localChannelOffset, RequestPlanner planner)
                : base(requestId, sessionIdentity, startTime, endTime)
            {
                this.DataSource = dataSource;
                this.ChannelRanges = channelRanges;
                this.LocalChannelOffset = localChannelOffset;
                this.planner = planner;
            }

            public ChannelDataSource DataSource { get; }

            public ChannelRangeSet ChannelRanges { get; }

            /// <summary>
            /// The offset subtracted from the shifted channel ids when ChannelRanges was built.
            /// </summary>
            public uint LocalChannelOffset { get; }

            public override void Complete()
            {
                this.planner.SamplesRequestClosed?.Invoke(this, new SamplesRequestClosedArgs(this.RequestId, false));
            }

            public override void Cancel()
            {
                this.planner.SamplesRequestClosed?.Invoke(this, new SamplesRequestClosedArgs(this.RequestId, true));
            }

            public void Cancel(long earliestTime, IDictionary<uint, long> latestChannelTimes)
            {
                this.planner.SamplesRequestClosed?.Invoke(this, new SamplesRequestClosedArgs(this.RequestId, true, earliestTime, latestChannelTimes));
            }

            /// <summary>
            /// Copies keep the data source and LocalChannelOffset, while the channel set and times
            /// may differ from the source plan.
            /// </summary>
            internal SamplesRequestPlan Copy(int requestId, ChannelRangeSet channelRanges, long? startTime, long? endTime)
            {
                return new SamplesRequestPlan(requestId, this.SessionIdentity, this.DataSource, channelRanges, startTime, endTime, this.LocalChannelOffset, this.planner);
            }

            public override string ToString()
            {
                return $"Samples Request Plan: {base.ToString()}, {nameof(this.DataSource)}: {this.DataSource}, {nameof(this.ChannelRanges)}: {this.ChannelRanges}, {nameof(this.LocalChannelOffset)}: {this.LocalChannelOffset}";
            }
        }

        /// <summary>
        /// LatestTime is set only by EventsRequestPlan.Cancel(long); Complete and the plain Cancel
        /// leave it null.
        /// </summary>
        private sealed class EventsRequestClosedArgs : EventArgs
        {
            public EventsRequestClosedArgs(int requestId, bool cancelled, long? latestTime = null)
            {
                this.RequestId = requestId;
                this.Cancelled = cancelled;
                this.LatestTime = latestTime;
            }

            public int RequestId { get; }

            public bool Cancelled { get; }

            public long? LatestTime { get; }
        }

        /// <summary>
        /// Both optional values are null for Complete and the plain Cancel; only the two-argument
        /// Cancel fills them.
        /// </summary>
        private sealed class SamplesRequestClosedArgs : EventArgs
        {
            public SamplesRequestClosedArgs(int requestId, bool cancelled, long? earliestChannelTime = null, IDictionary<uint, long> latestChannelTimes = null)
            {
                this.RequestId = requestId;
                this.Cancelled = cancelled;
                this.EarliestChannelTime = earliestChannelTime;
                this.LatestChannelTimes = latestChannelTimes;
            }

            public int RequestId { get; }

            public bool Cancelled { get; }

            public long? EarliestChannelTime { get; }

            public IDictionary<uint, long> LatestChannelTimes { get; }
        }
    }
}
