using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading;
using Xunit;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.BlockBarDisplay.Controllers;
using ZenteRix.Plugins.BlockBarDisplay.Interfaces;

namespace ZenteRix.Tests.P018
{
    public class BlockBarDisplayControllerTests
    {
        /// <summary>
        /// Answers each interface member from the values given by member name (property getters as "get_X") and records the calls;
        /// other members answer their type's default.
        /// </summary>
        public class Fake : DispatchProxy
        {
            private Dictionary<string, object> values;

            /// <summary>
            /// A concurrent queue, because the test reads the calls while the controller may still
            /// be adding to them.
            /// </summary>
            public ConcurrentQueue<(string Name, object[] Arguments)> Calls { get; } = new ConcurrentQueue<(string, object[])>();

            public static T Create<T>(Dictionary<string, object> values, out Fake fake)
            {
                T proxy = DispatchProxy.Create<T, Fake>();
                fake = (Fake)(object)proxy;
                fake.values = values;
                return proxy;
            }

            public static T Create<T>(Dictionary<string, object> values) => Create<T>(values, out _);

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Enqueue((targetMethod.Name, args));
                if (values.TryGetValue(targetMethod.Name, out var value))
                {
                    return value;
                }

                // A value-type member cannot return null from the proxy, so it gets its type's
                // default instead. Void and reference types get null.
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                    ? Activator.CreateInstance(targetMethod.ReturnType)
                    : null;
            }
        }

        [Fact]
        public void TheBarGetsTheLimitsAndTheValueAsPercentagesOfTheDisplayRangeWithTheRegionsTheValueIsIn()
        {
            var sample = Fake.Create<ISampleDataResult>(new Dictionary<string, object>
            {
                ["get_Result"] = Fake.Create<ISampleData>(new Dictionary<string, object> { ["get_Data"] = new[] { 160.0 } })
            });
            var parameter = Fake.Create<IParameterController>(new Dictionary<string, object>
            {
                ["get_IsAvailable"] = true,
                ["get_Color"] = new AtlasColor(0, 128, 255),
                ["get_DisplayMinimum"] = 0.0,
                ["get_DisplayMaximum"] = 200.0,
                ["get_ShowCriticalLimits"] = true,
                ["get_CriticalMinimum"] = 10.0,
                ["get_CriticalMaximum"] = 180.0,
                ["get_ShowWarningLimits"] = true,
                ["get_WarningMinimum"] = 20.0,
                ["get_WarningMaximum"] = 150.0,
                ["TryGetSampleInDataRequestRange"] = sample
            });
            var provider = Fake.Create<IParameterSetProvider>(new Dictionary<string, object>
            {
                ["get_ParameterSetControllers"] = new List<IParameterSetController>(),
                ["get_AvailablePrimaryParameterControllers"] = new List<IParameterController> { parameter }
            });
            var sessionContainer = Fake.Create<ICompositeSessionContainerController>(new Dictionary<string, object>
            {
                ["IsPrimaryCompositeSessionAvailable"] = true,
                ["get_PrimaryCompositeSession"] = Fake.Create<ICompositeSessionController>(new Dictionary<string, object>())
            });
            var throttlerFactory = Fake.Create<IWorkThrottlerFactory>(new Dictionary<string, object>
            {
                ["CreateWorkThrottler"] = Fake.Create<IWorkThrottler>(new Dictionary<string, object> { ["get_CanWorkProceed"] = true })
            });
            var bar = Fake.Create<IBlockBarControl>(new Dictionary<string, object>(), out Fake barCalls);

            var controller = new BlockBarDisplayController(throttlerFactory, null, provider);
            // ImmediateScheduler runs each work item inline when the queue is processed.
            var queue = new WorkQueue(() => ImmediateScheduler.Instance);
            controller.CreateProcessors(queue);

            queue.Enqueue(BlockBarDisplayController.SetBarControlWorkId, bar);
            queue.Enqueue(BlockBarDisplayController.CompositeSessionContainerChangedWorkId, sessionContainer);
            queue.Enqueue(BlockBarDisplayController.NotifyShouldRetrieveDataChangedWorkId, true);
            // The bar, the session container and the retrieve flag are processed before the
            // refresh is queued, so the refresh sees all three.
            queue.Process();
            queue.Enqueue(BlockBarDisplayController.RefreshDisplayDataWorkId);

            // Polls for up to 10 s, because both bar calls may arrive only after later Process
            // calls.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline && !(barCalls.Calls.Any(c => c.Name == "SetDisplayValue") && barCalls.Calls.Any(c => c.Name == "SetDisplayParameterLimits")))
            {
                queue.Process();
                Thread.Sleep(20);
            }

            object[] limits = barCalls.Calls.First(c => c.Name == "SetDisplayParameterLimits").Arguments;
            // Limits as percentages of the 0..200 display range: critical 10 and 180 give 5 and
            // 90, warning 20 and 150 give 10 and 75.
            Assert.Equal(new object[] { true, true, 5.0, 90.0, 10.0, 75.0, false, 0.0 }, limits);

            // 160 of 0..200 fills 80 %: above the warning maximum (150), within the critical limits (10..180).
            object[] value = barCalls.Calls.First(c => c.Name == "SetDisplayValue").Arguments;
            Assert.Equal(new object[] { 80.0, false, true }, value);
        }
    }
}
