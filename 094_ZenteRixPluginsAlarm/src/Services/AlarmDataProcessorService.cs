/*
 * Turns one batch of timed samples for an alarm session into AlarmTriggered signals. ProcessData
 * unpacks the request, then ProcessDataResult filters the samples against the run start, asks
 * GetTriggeredSamples which samples fire, trims that list when the alarm suspends after its first
 * occurrence, and sends one signal for each remaining sample. Trigger state lives on the
 * IAlarmSession and is carried from one call to the next: whether the session is active, how long
 * it has been true, when it was last true, and when it last triggered.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Signal;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Services
{
	#region AlarmDataProcessorService

	internal sealed class AlarmDataProcessorService : IAlarmDataProcessorService
	{
		#region Fields

		/// <summary>
		/// Alarm definitions give trigger periods in milliseconds, and sample times are in
		/// nanoseconds.
		/// </summary>
		private const long NanosecondsPerMillisecond = 1000000L;

		private readonly IEventDataProvider eventDataProvider;
		private readonly ISessionService sessionService;
		private readonly ISignalBus signalBus;

		#endregion Fields

		#region Constructor, Destructor
		public AlarmDataProcessorService(ISignalBus signalBus, IEventDataProvider eventDataProvider, ISessionService sessionService)
		{
			this.signalBus              = signalBus;
			this.eventDataProvider      = eventDataProvider;
			this.sessionService         = sessionService;
		}
		#endregion Constructor, Destructor

		#region IAlarmDataProcessorService
		public void ProcessData(AlarmDataProcessRequestData data)
		{
			ProcessDataResult(data.AlarmSession, data.TimedDataResult.TimedDatas, data.RunStartTime);
		}
		#endregion IAlarmDataProcessorService

		#region Action
		/// <summary>
		/// Produces the samples at which alarms should be triggered, for a given alarm session.
		/// </summary>
		/// <param name="samples">List of samples to examine for triggering Events</param>
		/// <param name="triggerPeriod">In ns.  0 - trigger immediately.  &gt; 0, trigger after the sample is TRUE for this duration.</param>
		/// <param name="reTriggerPeriod">In ns.</param>
		private IEnumerable<TimedSampleData> GetTriggeredSamples(IEnumerable<TimedSampleData> samples, IAlarmSession alarmSession, long triggerPeriod, long reTriggerPeriod)
		{
			// Sorting by time means the accumulated true-time and the watermark below move forward
			// in order.
			var sortedSamples = samples.OrderBy(x => x.TimeNs);
			// LastTriggeredTime is nullable, so a session that has never triggered gives null, and
			// then 0. For example, a last trigger at 5,000,000,000 ns with a re-trigger period of
			// 2,000,000,000 ns puts the watermark at 7,000,000,000.
			var reTriggerWatermark = (alarmSession.LastTriggeredTime + reTriggerPeriod) ?? 0;
			var active = alarmSession.Active;
			var triggeredCount = alarmSession.TriggeredCount;
			var lastTrueTime = alarmSession.LastTrueTime;
			var reTrigger = reTriggerPeriod != 0;
			var trigger = triggerPeriod != 0;
			foreach (var timedData in sortedSamples)
			{
				// Only a sample value of exactly 1 counts as true.
				var value = timedData.Data == 1;
				var time = timedData.TimeNs;
				if (active && value)
				{
					// Normal re-trigger.
					if (reTrigger && time >= reTriggerWatermark)
					{
						yield return timedData;
						reTriggerWatermark = time + reTriggerPeriod;
					}
				}
				else if (value)
				{
					// Calculate whether we should be triggering.
					if (trigger)
					{
						// The first true sample adds nothing, because there is no previous true
						// time yet. With a 500 ms period and true samples at 0, 200, 400 and 600
						// ms, the count goes 0, 200, 400, 600 ms, so the alarm fires at 600 ms.
						if (lastTrueTime.HasValue)
							triggeredCount += time - lastTrueTime.Value;
						lastTrueTime = time;
						if (triggeredCount < triggerPeriod)
						{
							// Keep going around the loop.
							continue;
						}
					}
					// Inactive session, value is true, trigger period elapsed.
					active = true;
					// With no re-trigger period the alarm always fires here. With one, the session
					// still turns active but stays silent until the watermark is reached, and
					// later true samples are then handled by the active branch.
					if (!reTrigger || time >= reTriggerWatermark)
					{
						yield return timedData;
						triggeredCount = 0;
						lastTrueTime = null;
						reTriggerWatermark = time + reTriggerPeriod;
					}
				}
				else
				{
					// Go inactive and reset counter.
					active = false;
					triggeredCount = 0;
					lastTrueTime = null;
				}
			}
			// Because this is an iterator, these write-backs run only when the caller enumerates
			// it to the end.
			alarmSession.Active = active;
			alarmSession.TriggeredCount = triggeredCount;
			alarmSession.LastTrueTime = lastTrueTime;
		}

		private void ProcessDataResult(IAlarmSession alarmSession, IReadOnlyList<TimedSampleData> timedDatas, long runStartTime)
		{
			// An empty considered set returns before SetLastData, so the session's last data stays
			// as it was.
			var consideredDataPoints = timedDatas.GetConsideredDataPoints(runStartTime);
			if (consideredDataPoints.Count == 0)
				return;

			alarmSession.SetLastData(timedDatas);

			// For example, a re-trigger period of 250 ms becomes 250,000,000 ns.
			var reTriggerPeriod          = alarmSession.AlarmInfo.AlarmDefinition.ReTriggerPeriod * NanosecondsPerMillisecond;
			var triggerPeriod            = alarmSession.AlarmInfo.AlarmDefinition.TriggerPeriod * NanosecondsPerMillisecond;
			var allTriggeredSamples      = GetTriggeredSamples(consideredDataPoints, alarmSession, triggerPeriod, reTriggerPeriod);

			List<TimedSampleData> triggeredSamples;
			if (!alarmSession.AlarmInfo.AlarmDefinition.SuspendOnFirstOccurrence)
				triggeredSamples = allTriggeredSamples.ToList();
			else
			{
				// A suspended session produces nothing. This method does not set Suspended.
				if (alarmSession.Suspended)
					return;
				triggeredSamples = allTriggeredSamples.Take(1).ToList();
			}

			if (!triggeredSamples.Any())
				return;

			// The time of the last emitted sample becomes the base of the next call's re-trigger
			// watermark.
			alarmSession.LastTriggeredTime = triggeredSamples.Last().TimeNs;

			foreach (var sample in triggeredSamples)
			{
				var previousEventValue = Enumerable.Empty<string>();

				// If the alarm primary condition is event, take the value of the previous occurrence of the event.
				if (alarmSession.AlarmInfo.AlarmDefinition.PrimaryCondition.ConditionType == ConditionType.Event)
				{
					// If the container, the composite session or its key cannot be found, the
					// previous event value stays empty.
					var compositeSessionContainerController = sessionService.CompositeSessionContainerControllers
																			.FirstOrDefault(x => x.InstanceIdentifier ==
																								 alarmSession.CompositeSessionContainerIdentifier);
					var compositeSessionKey = compositeSessionContainerController?.CompositeSessions.FirstOrDefault(x => x.InstanceIdentifier ==
						                                                                                                 alarmSession.CompositeSessionIdentifier)
																				  ?.Key;
	
					if (compositeSessionKey != null)
					{
						// Events are fetched from the run start up to the triggering sample's
						// time, and the occurrence just before that time with the condition's
						// event id is taken.
						var allOccurrencesOfEvent = eventDataProvider.GetSortedEventDataForCompositeSession(compositeSessionKey.Value, runStartTime, sample.TimeNs);
						var previousOccurrenceOfEvent = allOccurrencesOfEvent.GetPreviousEvent(sample.TimeNs, alarmSession.AlarmInfo.AlarmDefinition.PrimaryCondition.GetEventId());
	
						if (previousOccurrenceOfEvent != null)
						{
							previousEventValue = previousOccurrenceOfEvent.Data;
						}
					}
				}

				// Each triggered sample is sent as its own signal, in time order.
				signalBus.Send(new AlarmTriggered(new AlarmTriggeredData(sample.TimeNs, alarmSession.SessionEpoch, sample.Data, previousEventValue,
																		 alarmSession.AlarmRunMethod, alarmSession.AlarmInfo.AlarmDefinition,
																		 alarmSession.CompositeSessionContainerIdentifier,
																		 alarmSession.CompositeSessionIdentifier)));
			}
		}
		#endregion Action
	}

	#endregion AlarmDataProcessorService
}
