/*
 * Exposes time base calls. Each one obtains the time base's data object through GetTimeBaseData
 * and takes the composite session controller from it. Reads and subscriptions work on that data
 * object directly, while cursor and range commands run on the main thread and send timeline
 * signals on signalBus. Range arguments are checked on the calling thread before any lookup.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Signals.Messages;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Server.Services;

public partial class AutomationServiceBase
{
    public TimeBase GetTimeBase(ObjectId timeBaseId)
    {
        // Not wrapped in CallOnMainThread; the result is whatever Refresh returns for the data
        // object.
        TimeBaseDataBase data = GetTimeBaseData(timeBaseId);

        return data.Refresh();
    }

    public void SetCursor(ObjectId timeBaseId, long time)
    {
        CallOnMainThread(() =>
        {
            ICompositeSessionController csc = GetTimeBaseData(timeBaseId).GetCompositeSessionController();

            signalBus.Send(new TimelineSetCursorSignal(new CursorMessage(time, csc)));
        });
    }

    public void SetCursorToDistance(ObjectId timeBaseId, double distance)
    {
        CallOnMainThread(() =>
        {
            // A null lap number makes the distance apply without a lap; the lap variant below
            // passes lapNumber instead.
            ICompositeSessionController csc = GetTimeBaseData(timeBaseId).GetCompositeSessionController();

            signalBus.Send(new SetCursorDistanceSignal(new CursorDistanceMessage(distance, csc, null)));
        });
    }

    public void SetCursorToDistanceIntoLap(ObjectId timeBaseId, double distance, short lapNumber)
    {
        CallOnMainThread(() =>
        {
            ICompositeSessionController csc = GetTimeBaseData(timeBaseId).GetCompositeSessionController();

            signalBus.Send(new SetCursorDistanceSignal(new CursorDistanceMessage(distance, csc, lapNumber)));
        });
    }

    public void SetTimeBase(ObjectId timeBaseId, long startTime, long endTime)
    {
        // Equal times are rejected too, so a start of 100 with an end of 100 faults before any
        // lookup.
        if (startTime >= endTime)
        {
            throw FaultFactory.CreateSenderFault<TimeBaseServiceFault>(nameof(Properties.Resources.EndTimeMustBeAfterTheStartTime), nameof(ITimeBaseService.SetTimeBase));
        }

        CallOnMainThread(() =>
        {
            ICompositeSessionController csc = GetTimeBaseData(timeBaseId).GetCompositeSessionController();

            signalBus.Send(new TimelineMoveToTimeBaseSignal(new TimeBaseMessage(startTime, endTime, csc)));
        });
    }

    public void SetTimeBaseByLap(ObjectId timeBaseId, short lapNumber)
    {
        CallOnMainThread(() =>
        {
            ICompositeSessionController csc = GetTimeBaseData(timeBaseId).GetCompositeSessionController();

            // A lap number the controller cannot resolve raises NoLapFound instead of sending a
            // signal.
            ZenteRix.Api.Data.ILap? lap = csc.GetLap(lapNumber);

            if (lap == null)
            {
                throw FaultFactory.CreateSenderFault<TimeBaseServiceFault>(nameof(Properties.Resources.NoLapFound), nameof(ITimeBaseService.SetTimeBaseByLap));
            }

            signalBus.Send(new TimelineMoveToLapSignal(new LapMessage(lap.LapId, lap.SessionKey, csc)));
        });
    }

    public void SetTimeBaseByLaps(ObjectId timeBaseId, short lapNumberStart, short lapNumberEnd)
    {
        // The start lap must be strictly lower, so laps 3 to 3 fault; a single lap goes through
        // SetTimeBaseByLap.
        if (lapNumberStart >= lapNumberEnd)
        {
            throw FaultFactory.CreateSenderFault<TimeBaseServiceFault>(nameof(Properties.Resources.EndLapMustBeAfterTheStartLap), nameof(ITimeBaseService.SetTimeBaseByLaps));
        }

        CallOnMainThread(() =>
        {
            ICompositeSessionController csc = GetTimeBaseData(timeBaseId).GetCompositeSessionController();

            ZenteRix.Api.Data.ILap? lap1
                = csc.GetLap(lapNumberStart);

            ZenteRix.Api.Data.ILap? lap2
                = csc.GetLap(lapNumberEnd);

            // Both laps are resolved before either is checked, and a missing one gives the same
            // NoLapFound fault. The signal then carries each lap's id and session key.
            if (lap1 == null || lap2 == null)
            {
                throw FaultFactory.CreateSenderFault<TimeBaseServiceFault>(nameof(Properties.Resources.NoLapFound), nameof(ITimeBaseService.SetTimeBaseByLaps));
            }

            signalBus.Send(new TimelineMoveToLapsSignal(new LapsMessage(lap1.LapId, lap1.SessionKey, lap2.LapId, lap2.SessionKey, csc)));
        });
    }

    public void SetTimeBaseFastestLap(ObjectId timeBaseId)
    {
        CallOnMainThread(() =>
        {
            ICompositeSessionController csc = GetTimeBaseData(timeBaseId).GetCompositeSessionController();

            signalBus.Send(new TimelineMoveToFastestLapSignal(csc));
        });
    }

    public void SubscribeTimeBaseChanged(ObjectId timeBaseId)
    {
        // Runs on the calling thread. The client is keyed by the current operation's session id,
        // and AddClient returning false is reported as AlreadySubscribed.
        TimeBaseDataBase baseData = GetTimeBaseData(timeBaseId);
        ITimeBaseCallbackService callback = GetTimeBaseCallback();
        string name = GetOperationCurrentSessionId<TimeBaseServiceFault>();

        if (!baseData.AddClient(name, callback))
        {
            throw FaultFactory.CreateSenderFault<TimeBaseServiceFault>(nameof(Properties.Resources.AlreadySubscribed), nameof(ITimeBaseService.SubscribeTimeBaseChanged));
        }
    }
}
