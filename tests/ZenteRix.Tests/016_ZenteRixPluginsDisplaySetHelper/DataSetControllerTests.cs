using System;
using System.Collections.Generic;
using System.Reflection;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Plugins.DisplaySetHelper.Data;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;

namespace ZenteRix.Tests.P016
{
    public class DataSetControllerTests
    {
        // A parameter of one session that is available; the display set reads nothing else of it.
        public class SessionParameter : DispatchProxy
        {
            internal CompositeSessionKey Key;
            /// <summary>
            /// A separate id per proxy keeps the two parameters distinct in the display set.
            /// </summary>
            internal readonly Guid Id = Guid.NewGuid();

            /// <summary>
            /// Only these four getters and event subscriptions are answered. Any other member
            /// throws, so the test fails if the display set starts reading more.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case "get_CompositeSessionKey": return Key;
                    case "get_IsAvailable": return true;
                    case "get_InstanceIdentifier": return Id;
                    case "get_Identifier": return "p";
                }

                if (targetMethod.Name.StartsWith("add_") || targetMethod.Name.StartsWith("remove_"))
                {
                    return null;
                }

                throw new NotSupportedException(targetMethod.Name);
            }
        }

        // One parameter's samples in a data result (the P049 and P092 tests read theirs through these too).
        internal sealed class Samples : IResultData
        {
            public Samples(long[] timestamps, double[] data, DataStatusType[] status)
            {
                Timestamp = timestamps;
                Data = data;
                DataStatus = status;
            }

            /// <summary>
            /// Every sample gets the Sample status.
            /// </summary>
            public Samples(long[] timestamps, double[] data) : this(timestamps, data, Array.ConvertAll(data, _ => DataStatusType.Sample))
            {
            }

            /// <summary>
            /// Min and max are the data itself, and the mode is the enum default.
            /// </summary>
            public DataResultMode DataResultMode => default;
            public int SampleCount => Data.Length;
            public double[] Data { get; }
            public double[] DataMin => Data;
            public double[] DataMax => Data;
            public long[] Timestamp { get; }
            public DataStatusType[] DataStatus { get; }
        }

        internal sealed class SampleResult : IDataResultBase
        {
            public IResultData Result { get; init; }
            public void Unlock() { }
        }

        internal sealed class Batch : IBatchSampleDataResult
        {
            /// <summary>
            /// Lock and Unlock only count. The test expects one lock to remain at the end.
            /// </summary>
            public int Locks;
            /// <summary>
            /// Two slots are left unset, one per parameter of the set.
            /// </summary>
            public IList<IParameterController> Parameters { get; } = new IParameterController[2];
            public IReadOnlyList<IDataResultBase> Results { get; init; }
            public void Lock() => Locks++;
            public void Unlock() => Locks--;
        }

        [Fact]
        public void SamplesArePairedUpToTheFirstTimestampThatDiffersAndOnlyWhereBothHaveData()
        {
            var key = new CompositeSessionKey(Guid.NewGuid());
            var logger = new Logger(nameof(DataSetControllerTests));
            var displaySet = new DisplaySet(logger, null, null) { Visible = true };
            // Two parameters of the same session: the first supplies the x values and the second
            // the y values.
            foreach (var _ in new[] { 0, 1 })
            {
                var parameter = DispatchProxy.Create<IParameterController, SessionParameter>();
                ((SessionParameter)(object)parameter).Key = key;
                displaySet.AddParameter(parameter);
            }

            var good = DataStatusType.Sample;
            var batch = new Batch
            {
                Results = new IDataResultBase[]
                {
                    new SampleResult { Result = new Samples(new long[] { 10, 20, 30, 40 }, new[] { 1.0, 2.0, 3.0, 4.0 }, new[] { good, default, good, good }) },
                    new SampleResult { Result = new Samples(new long[] { 10, 20, 30, 45 }, new[] { 5.0, 6.0, 7.0, 8.0 }, new[] { good, good, good, good }) },
                }
            };
            displaySet.SetDataResult(batch);

            var model = new DisplayModel(logger);
            model.AddDisplaySet(displaySet);
            var controller = new DataSetController(logger, model);
            controller.AddDisplaySet(displaySet);
            controller.UpdateForDisplaySet(displaySet.InstanceIdentifier);

            var dataSet = controller.GetDataSet(displaySet.InstanceIdentifier);
            // 20 has no x value and 40/45 differ: only 10 and 30 are plotted.
            Assert.Equal(2, dataSet.NumDataPoints);
            // Only the first NumDataPoints entries are compared, because a data set's arrays can
            // be longer than the points in use.
            Assert.Equal(new long[] { 10, 30 }, dataSet.Timestamps[..2]);
            Assert.Equal(new[] { 1.0, 3.0 }, dataSet.XValues[..2]);
            Assert.Equal(new[] { 5.0, 7.0 }, dataSet.YValues[..2]);
            // The set keeps its own lock on the result; the controller gave back the one it took.
            Assert.Equal(1, batch.Locks);
        }
    }
}
