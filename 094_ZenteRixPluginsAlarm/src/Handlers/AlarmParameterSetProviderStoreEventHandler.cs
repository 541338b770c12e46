/*
 * Subscribes a result handler to the sample-data changes of parameter controllers belonging to the
 * parameter set providers in the alarm provider store, and turns each matching result into alarm
 * signals. When a provider enters the store, its current controllers are hooked, and its add and
 * remove events are watched so that controllers arriving later are hooked too. A provider leaving
 * the store is unhooked in the reverse order. Each result is matched to an alarm session by
 * request id, and the session's pending flag is cleared. The handler then sends a data-process
 * request or marks the data as empty, and finally sends a run-finished signal.
 */
using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmParameterSetProviderStoreEventHandler : IDisposable
    {
        private readonly IAlarmParameterSetProviderStore alarmParameterSetProviderStore;
        private readonly IAlarmSessionStore alarmSessionStore;
        private readonly ISignalBus signalBus;
        private readonly IAlarmTimedSampleDataResultFactory alarmTimedSampleDataResultFactory;

        public AlarmParameterSetProviderStoreEventHandler(IAlarmParameterSetProviderStore alarmParameterSetProviderStore , ISignalBus signalBus , IAlarmSessionStore alarmSessionStore , IAlarmTimedSampleDataResultFactory alarmTimedSampleDataResultFactory)
        {
            this.alarmParameterSetProviderStore = alarmParameterSetProviderStore;
            this.signalBus                      = signalBus;
            this.alarmSessionStore              = alarmSessionStore;
            this.alarmTimedSampleDataResultFactory = alarmTimedSampleDataResultFactory;

            // Only providers added to the store after these subscriptions pass through
            // OnElementAdded; Dispose detaches both handlers again.
            this.alarmParameterSetProviderStore.ElementAdded   += OnElementAdded;
            this.alarmParameterSetProviderStore.ElementRemoved += OnElementRemoved;
        }

        public void Dispose()
        {
            alarmParameterSetProviderStore.ElementAdded   -= OnElementAdded;
            alarmParameterSetProviderStore.ElementRemoved -= OnElementRemoved;
        }

        private void OnElementAdded(object sender , IParameterSetProvider e)
        {
            // Hooks the controllers that exist when the provider is added; controllers added later
            // are caught by the ParameterSetControllerAdded and ParameterControllerAdded handlers
            // hooked below.
            foreach (IParameterSetController pSetController in e.ParameterSetControllers)
            {
                foreach (IParameterController pController in pSetController.ParameterControllers)
                {
                    pController.SampleDataResultChanged += OnSampleDataResultChanged;
                }
            }

            e.ParameterSetControllerAdded += OnParameterSetControllerAdded;
            e.ParameterControllerAdded    += OnParameterControllerAdded;
            e.ParameterControllerRemoved  += OnParameterControllerRemoved;
        }

        private void OnElementRemoved(object sender , IParameterSetProvider e)
        {
            // Detaches the provider-level events first, then unhooks every controller still
            // listed, so a removed provider no longer feeds results into
            // OnSampleDataResultChanged.
            e.ParameterControllerAdded    -= OnParameterControllerAdded;
            e.ParameterSetControllerAdded -= OnParameterSetControllerAdded;
            e.ParameterControllerRemoved  -= OnParameterControllerRemoved;

            foreach (IParameterSetController pSetController in e.ParameterSetControllers)
            {
                foreach (IParameterController pController in pSetController.ParameterControllers)
                {
                    pController.SampleDataResultChanged -= OnSampleDataResultChanged;
                }
            }
        }

        private void OnParameterControllerAdded(object? sender , ParameterControllerEventArgs e)
        {
            // Hooks a single controller added to a set the provider already has.
            e.Parameter.SampleDataResultChanged += OnSampleDataResultChanged;
        }

        private void OnParameterControllerRemoved(object? sender , ParameterControllerEventArgs e)
        {
            e.Parameter.SampleDataResultChanged -= OnSampleDataResultChanged;
        }

        private void OnParameterSetControllerAdded(object? sender , ParameterSetControllerEventArgs e)
        {
            // A new set arrives with its own controllers, so each is hooked here; controllers
            // added to it afterwards go through OnParameterControllerAdded.
            foreach (IParameterController pController in e.ParameterSetController.ParameterControllers)
            {
                pController.SampleDataResultChanged += OnSampleDataResultChanged;
            }
        }

        private void OnSampleDataResultChanged(object? sender , EventArgs e)
        {
            // The sender must be the changed IParameterController, otherwise this cast throws.
            var                parameter = (IParameterController)sender;
            ISampleDataResult? dataResult = null;
            try
            {
                // The locked result is released in finally even if the lookup, factory or signal
                // sends throw; if this call itself throws, dataResult stays null and Unlock is
                // skipped.
                dataResult = parameter.GetSampleDataResultLocked();

                // A result whose request id is not the last request of any stored alarm session is
                // ignored, and no signals are sent.
                IAlarmSession? session = alarmSessionStore.GetByLastRequestId(dataResult.Request.DataRequestId);
                if (session == null)
                {
                    return;
                }

                // Clears the pending flag, so the session's last request counts as answered before
                // any signal goes out.
                session.LastRequest.Pending = false;

                ITimedSampleDataResult timedResult = alarmTimedSampleDataResultFactory.Create(dataResult.Result);
                // Data counts as present only if at least one timed sample exists and the first
                // sample is non-negative; for example, a first Data of -1 marks the session as
                // empty and sends no process request.
                if (timedResult.TimedDatas.Count != 0 && timedResult.TimedDatas[0].Data >= 0)
                {
                    session.LastDataWasEmpty = false;
                    signalBus.Send(new AlarmDataProcessRequest(new AlarmDataProcessRequestData(session , timedResult)));
                }
                else
                {
                    session.LastDataWasEmpty = true;
                }

                // Sent on both branches with the end of the last request's time range, so every
                // matched result finishes a run whether or not data was processed.
                signalBus.Send(new AlarmRunFinished(new AlarmRunFinishedData(session.LastRequest.TimeRange.End, session)));
            }
            finally
            {
                dataResult?.Unlock();
            }
        }
    }
}
