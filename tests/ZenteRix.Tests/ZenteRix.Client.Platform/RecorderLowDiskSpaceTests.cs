using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The recorders service watches the free space of a recording recorder's store: below the threshold the recorder
    /// asks once (not at every poll), its action stops the recording, and a new recording asks again.
    /// </summary>
    public class RecorderLowDiskSpaceTests
    {
        [Fact]
        public void RecordingOnADiskBelowTheThresholdAsksOnceAndItsActionStopsTheRecording()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var configuration = container.Resolve<IConfigurationService>();
            var category = PlatformResources.SettingsCategoryRecorders;
            var subCategory = PlatformResources.SettingsSubCategoryRecording;
            // A threshold of int.MaxValue MB puts any disk below it, so every poll finds low
            // space.
            configuration.WriteValue(category, subCategory, PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName, int.MaxValue);
            configuration.WriteValue(category, subCategory, PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName, 1);
            // Resolving the service makes it subscribe before the recording starts.
            container.Resolve<IRecordersService>();
            var signalBus = container.Resolve<ISignalBus>();
            var asked = new List<RecorderLowDiskSpaceData>();
            // The signal can come from the polling thread, so the list is locked.
            signalBus.Subscribe<RecorderLowDiskSpace>(s => { lock (asked) asked.Add(s.Data); });
            var recorder = DispatchProxy.Create<IRecorder, StoreRecorder>();
            var store = (StoreRecorder)(object)recorder;
            store.SignalBus = signalBus;
            store.DataSource = Path.Combine(Directory.CreateTempSubdirectory("disk-").FullName, "recorder.ssndb");

            signalBus.Send(new RecorderStateChanged(recorder, RecorderState.Idle, RecorderState.ManualRecording));
            // Six reads of the store are counted as three polls. A single entry after them shows
            // the recorder asked only once.
            Assert.True(SpinWait.SpinUntil(() => store.StoreReads >= 6, 10_000), "three polls");

            var data = Assert.Single(asked);
            Assert.Equal("Car 1", data.RecorderName);
            Assert.Equal(int.MaxValue, data.ThresholdInMb);
            // Running the action the question offers must stop the recording.
            data.LowDiskSpaceAction();
            Assert.Equal(1, store.Stops);

            // A new recording asks again, so the count reaches two.
            signalBus.Send(new RecorderStateChanged(recorder, RecorderState.Idle, RecorderState.ManualRecording));
            Assert.True(SpinWait.SpinUntil(() => { lock (asked) return asked.Count == 2; }, 10_000));
        }

        /// <summary>
        /// A recorder writing to a SQLite file; stopping tells its new state as recorders do.
        /// </summary>
        public class StoreRecorder : DispatchProxy
        {
            private readonly Guid instanceIdentifier = Guid.NewGuid();
            private int storeReads;

            public ISignalBus SignalBus { get; set; }

            public string DataSource { get; set; }

            public int StoreReads => storeReads;

            public int Stops { get; private set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case "get_InstanceIdentifier":
                        return instanceIdentifier;
                    case "get_Name":
                        return "Car 1";
                    case "get_DataSource":
                        // Polls read the store from another thread, hence Interlocked.
                        Interlocked.Increment(ref storeReads);
                        return DataSource;
                    case "StopRecording":
                        // Counting the calls lets the test tell that the action stopped the
                        // recording exactly once.
                        Stops++;
                        SignalBus.Send(new RecorderStateChanged((IRecorder)(object)this, RecorderState.ManualRecording, RecorderState.Idle));
                        return null;
                    default:
                        throw new NotSupportedException(targetMethod.Name);
                }
            }
        }
    }
}
