/*
 * Collects alarm warnings from the signal bus into a locked buffer and mirrors the most important
 * of them onto a status bar. HandleAlarmTriggered filters each alarm by its warn flag and the
 * configuration switch for its run method. It then resolves the alarm's session and adds a view
 * item unless an equal one is already buffered. The hide commands remove items from the same
 * buffer. Every change only enqueues an UpdateUISignal, and Update drains that queue at the
 * throttled rate and rebuilds the visible list on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Signal;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.ViewModels;

internal sealed class AlarmStatusBarViewModel : ViewModelBase, IAlarmStatusBarViewModel, IUpdateable
{
    private readonly IAlarmConfigurationService alarmConfigurationService;
    private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
    /// <summary>
    /// Limits visible refreshes to the 250 ms interval, so a burst of triggered alarms or hide
    /// commands costs one rebuild rather than one per change.
    /// </summary>
    private readonly Throttler displayUpdateThrottler = new(TimeSpan.FromMilliseconds(250));
    private readonly ILogger logger;
    private readonly ISessionService sessionService;
    private readonly ISignalBus signalBus;
    /// <summary>
    /// Carries UpdateUISignal markers from the signal handler and commands to Update, so buffer
    /// writers never touch ViewItems themselves.
    /// </summary>
    private readonly SignalQueue signalQueue;
    /// <summary>
    /// Holds the bus subscriptions so they can be disposed when the view model is disposed.
    /// </summary>
    private readonly IList<IDisposable> subscribedSignals;
    private readonly IUpdateLoop updateLoop;
    /// <summary>
    /// Holds every warning not yet hidden, while ViewItems shows at most five of them; access goes
    /// through viewItemBufferLock because both the signal handler and the commands change it.
    /// </summary>
    private readonly IList<AlarmStatusBarViewItem> viewItemBuffer;
    private readonly object viewItemBufferLock = new();
    /// <summary>
    /// Set while Update is processing, so a re-entrant call returns instead of draining the queue
    /// twice.
    /// </summary>
    private bool updateInProgress;
    private int warningCount;

    public AlarmStatusBarViewModel(
        ISignalBus signalBus,
        ISessionService sessionService,
        IUpdateLoop updateLoop,
        ILogger logger,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        IAlarmConfigurationService alarmConfigurationService)
    {
        this.signalBus = signalBus;
        this.sessionService = sessionService;
        this.updateLoop = updateLoop;
        this.logger = logger;
        this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
        this.alarmConfigurationService = alarmConfigurationService;

        signalQueue = new SignalQueue();
        subscribedSignals = new List<IDisposable>();
        viewItemBuffer = new List<AlarmStatusBarViewItem>();

        ViewItems = new DeferredNotificationObservableCollection<AlarmStatusBarViewItem>();

        // Registers under its type name so the loop can drive Update.
        this.updateLoop.Register(this, nameof(AlarmStatusBarViewModel));

        SubscribeToSignals();
        InitialiseCommands();
    }

    public ICommand HideAlarmCommand { get; private set; }

    public ICommand HideAllAlarmCommand { get; private set; }

    public ICommand HideAllHighAlarmCommand { get; private set; }

    public ICommand HideAllLowAlarmCommand { get; private set; }

    public ICommand HideAllMediumAlarmCommand { get; private set; }

    public ICommand HideAllSameAlarmCommand { get; private set; }

    public ICommand HideSingleAlarmCommand { get; private set; }

    public ICommand OpenAlarmInSummaryViewCommand { get; private set; }

    public ICommand OpenAlarmSummaryViewCommand { get; private set; }

    public DeferredNotificationObservableCollection<AlarmStatusBarViewItem> ViewItems { get; }

    public int WarningCount
    {
        get => warningCount;
        set
        {
            // Raises PropertyChanged only on a real change, so repeated refreshes with the same
            // total stay silent.
            if (warningCount == value)
            {
                return;
            }

            warningCount = value;

            NotifyPropertyChanged(nameof(WarningCount));
        }
    }

    protected override void OnDisposeManagedResources()
    {
        // Subscriptions are disposed before leaving the update loop.
        UnsubscribeFromSignals();

        updateLoop.Unregister(this);

        base.OnDisposeManagedResources();
    }

    private void HandleAlarmTriggered(AlarmTriggeredData data)
    {
        // Alarms whose definition does not ask for a warning never reach the status bar.
        if (!data.AlarmDefinition.Warn)
        {
            return;
        }

        // Each run method is gated by its own configuration switch; a run method not listed here
        // passes with no check.
        switch (data.AlarmRunMethod)
        {
            case AlarmRunMethod.FromCursorToEnd:
            case AlarmRunMethod.CurrentTimeBase:
            case AlarmRunMethod.Session:
                if (!alarmConfigurationService.ManualWarningsEnabled)
                {
                    return;
                }

                break;
            case AlarmRunMethod.Live:
                if (!alarmConfigurationService.LiveWarningsEnabled)
                {
                    return;
                }

                break;
            case AlarmRunMethod.SessionLoad:
                if (!alarmConfigurationService.LoadSessionWarningsEnabled)
                {
                    return;
                }

                break;
        }

        // The alarm is resolved in two steps, first the container by
        // CompositeSessionContainerIdentifier, then the session inside it; if either is missing,
        // the alarm is logged and dropped.
        var composite = sessionService.CompositeSessionContainerControllers
            .FirstOrDefault(x => x.InstanceIdentifier == data.CompositeSessionContainerIdentifier);

        if (composite is null)
        {
            logger.Debug("AlarmStatusBarViewModel received triggered alarm data with composite session key which does not exist");
            return;
        }

        var compositeSessionController = composite.CompositeSessions.FirstOrDefault(x => x.InstanceIdentifier == data.CompositeSessionIdentifier);
        if (compositeSessionController is null)
        {
            logger.Debug("AlarmStatusBarViewModel received triggered alarm data with composite session key which does not exist");
            return;
        }

        var viewItem = new AlarmStatusBarViewItem(new AlarmSummaryViewItem(data, composite.DisplayName, compositeSessionController.Identifier));

        lock (viewItemBufferLock)
        {
            // Uses the item's own equality, so an alarm already buffered is neither added again
            // nor signalled.
            if (viewItemBuffer.Contains(viewItem))
            {
                return;
            }

            viewItemBuffer.Add(viewItem);
        }

        signalQueue.Enqueue(new UpdateUISignal());
    }

    private void InitialiseCommands()
    {
        // Sends OpenSummaryView with no alarm data, whereas OpenAlarmInSummaryViewCommand passes
        // the clicked item's triggered data.
        OpenAlarmSummaryViewCommand = new DelegateCommand(() => signalBus.SendAsync(new OpenSummaryView(null)));

        OpenAlarmInSummaryViewCommand = new DelegateCommand<AlarmStatusBarViewItem>(item => signalBus.SendAsync(new OpenSummaryView(item.AlarmSummaryViewItem.AlarmTriggeredData)));

        // Each hide command only changes the buffer under the lock and queues a refresh; the
        // visible list follows on a later throttled Update.
        HideAllAlarmCommand = new DelegateCommand(() =>
        {
            lock (viewItemBufferLock)
            {
                viewItemBuffer.Clear();
            }

            signalQueue.Enqueue(new UpdateUISignal());
        });

        HideAllHighAlarmCommand = new DelegateCommand(() =>
        {
            lock (viewItemBufferLock)
            {
                viewItemBuffer.RemoveAll(x => x.AlarmSummaryViewItem.Priority == PriorityType.High);
            }

            signalQueue.Enqueue(new UpdateUISignal());
        });

        HideAllMediumAlarmCommand = new DelegateCommand(() =>
        {
            lock (viewItemBufferLock)
            {
                viewItemBuffer.RemoveAll(x => x.AlarmSummaryViewItem.Priority == PriorityType.Medium);
            }

            signalQueue.Enqueue(new UpdateUISignal());
        });

        HideAllLowAlarmCommand = new DelegateCommand(() =>
        {
            lock (viewItemBufferLock)
            {
                viewItemBuffer.RemoveAll(x => x.AlarmSummaryViewItem.Priority == PriorityType.Low);
            }

            signalQueue.Enqueue(new UpdateUISignal());
        });

        // Does nothing without Ctrl held. Ctrl alone hides just this item, and Ctrl with Shift
        // hides every buffered item sharing its AlarmGuid.
        HideAlarmCommand = new DelegateCommand<AlarmStatusBarViewItem>(item =>
        {
            var isControlDown = IsControlPressed();
            var isShiftDown = IsShiftPressed();

            if (!isControlDown)
            {
                return;
            }

            lock (viewItemBufferLock)
            {
                if (isShiftDown)
                {
                    viewItemBuffer.RemoveAll(x => x.AlarmSummaryViewItem.AlarmGuid == item.AlarmSummaryViewItem.AlarmGuid);
                    // This branch queues its refresh and returns early, so the shared enqueue
                    // after the lock runs only for the single-item removal.
                    signalQueue.Enqueue(new UpdateUISignal());
                    return;
                }

                viewItemBuffer.Remove(item);
            }

            signalQueue.Enqueue(new UpdateUISignal());
        });

        HideAllSameAlarmCommand = new DelegateCommand<AlarmStatusBarViewItem>(item =>
        {
            lock (viewItemBufferLock)
            {
                viewItemBuffer.RemoveAll(x => x.AlarmSummaryViewItem.AlarmGuid == item.AlarmSummaryViewItem.AlarmGuid);
            }

            signalQueue.Enqueue(new UpdateUISignal());
        });

        HideSingleAlarmCommand = new DelegateCommand<AlarmStatusBarViewItem>(item =>
        {
            lock (viewItemBufferLock)
            {
                viewItemBuffer.Remove(item);
            }

            signalQueue.Enqueue(new UpdateUISignal());
        });
    }

    private bool IsControlPressed()
    {
        // Required because CTRL can be pressed using left or right count as different keys for WPF
        return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
    }

    private bool IsShiftPressed()
    {
        // Required because SHIFT can be pressed using left or right count as different keys for WPF
        return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
    }

    private void SubscribeToSignals()
    {
        subscribedSignals.Add(signalBus.Subscribe<AlarmTriggered>(signal => { HandleAlarmTriggered(signal.Data); }));
    }

    private void UnsubscribeFromSignals()
    {
        if (subscribedSignals is null || subscribedSignals.Count == 0)
        {
            return;
        }

        // Disposes the subscriptions in reverse order of their creation.
        for (var index = subscribedSignals.Count - 1; index >= 0; --index)
        {
            subscribedSignals[index].TryDispose();
        }
    }

    private void UpdateUIFromBuffer()
    {
        // The buffer is copied and counted under the lock, so the dispatcher callback works on a
        // snapshot that later buffer changes cannot alter.
        IList<AlarmStatusBarViewItem> itemsCopy;
        int totalCount;

        lock (viewItemBufferLock)
        {
            // High is 0, so the descending sort puts the lowest priority first, then oldest first,
            // and Reverse flips that to highest priority, newest first, so Take(5) keeps the
            // highest-priority warnings, newest first. Example: two High and six Low items give
            // both High items and the three newest Low items.
            itemsCopy = viewItemBuffer
                .OrderByDescending(x => x.AlarmSummaryViewItem.Priority)
                .ThenBy(x => x.AlarmSummaryViewItem.TimeNS)
                .Reverse()
                .Take(5)
                .ToList();

            totalCount = viewItemBuffer.Count;
        }

        // ViewItems and WarningCount are changed only on the dispatcher.
        Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
        {
            ViewItems.ClearAndAddRange(itemsCopy);
            // WarningCount is the whole buffer's size, not the shown count: with eight buffered
            // warnings, five are listed and the count reads eight.
            WarningCount = totalCount;
        });
    }

    public void Update(TimeSpan elapsedTime)
    {
        // The throttler is advanced on every tick, even ones that return early, so elapsed time
        // keeps building toward the next allowed refresh.
        displayUpdateThrottler.Update(elapsedTime);

        if (updateInProgress)
        {
            return;
        }

        if (!displayUpdateThrottler.CanUpdate)
        {
            return;
        }

        try
        {
            updateInProgress = true;

            // Drains every queued signal at once, so many UpdateUISignal markers collapse into one
            // rebuild.
            var signals = signalQueue.DequeueAllNew();

            ProcessUpdateSignals(signals);
        }
        finally
        {
            // Cleared in finally so an exception during processing cannot block all later updates.
            updateInProgress = false;
        }
    }

    private void ProcessUpdateSignals(IReadOnlyList<ISignal> signals)
    {
        // Only the presence of an UpdateUISignal matters, not how many arrived or what else is in
        // the batch.
        if (signals.Any(x => x is UpdateUISignal))
        {
            UpdateUIFromBuffer();
        }
    }

    /// <summary>
    /// A private marker with no data whose only role is to request a rebuild from the buffer.
    /// </summary>
    private class UpdateUISignal : SignalBase
    {
    }
}
