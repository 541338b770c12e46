using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.CircuitDisplay.Models;
using ZenteRix.Plugins.CircuitDisplay.Services;

namespace ZenteRix.Tests.P079
{
    public class CircuitGenerationServiceTests
    {
        // Answers members by name from Values (a function of the arguments where one is given); a speed or
        // lateral-G read at given times answers the parameter's constant value at each of them.
        public class Fake : DispatchProxy
        {
            internal Dictionary<string, Func<object[], object>> Values = new();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Property getters arrive as "get_X" and are looked up as "X". A member missing
                // from Values throws and fails the test.
                return Values[targetMethod.Name.Replace("get_", string.Empty)](args);
            }
        }

        private static T Make<T>(Dictionary<string, Func<object[], object>> values)
        {
            // DispatchProxy needs T to be an interface and Fake to be a non-sealed class with a
            // public parameterless constructor.
            var proxy = DispatchProxy.Create<T, Fake>();
            ((Fake)(object)proxy).Values = values;
            return proxy;
        }

        private static ICompositePdaAdapter ConstantParameter(double value)
        {
            return Make<ICompositePdaAdapter>(new()
            {
                ["GetNextData"] = args =>
                {
                    // The first argument is the array of requested times, and one sample is
                    // answered for each of them.
                    var times = (long[])args[0];
                    var values = new ParameterValues();
                    values.AssignData(times.Length, times.Select(_ => value).ToArray(), times, times.Select(_ => DataStatusType.Sample).ToArray());
                    values.SampleCount = times.Length;
                    return values;
                }
            });
        }

        [Fact]
        public void ConstantSpeedAndLateralGGiveACircleOfTheLapsLength()
        {
            const double lapLength = 1000.0;
            var sessionKey = CompositeSessionKey.NewKey();
            var session = Make<ICompositeSessionController>(new() { ["Key"] = _ => sessionKey });
            var lap = Make<ILap>(new() { ["StartTime"] = _ => 0L });
            // Distance maps to time at one metre a millisecond.
            var mapping = Make<IXAxisMappingInstance>(new()
            {
                ["DisplayUnits"] = _ => "m",
                ["GetLapLength"] = _ => lapLength,
                ["CalculateTimeFromValue"] = args => (long)(double)args[^1]
            });
            var pdaService = Make<IPdaService>(new()
            {
                ["GetCompositePda"] = args => (string)args[1] == "vCar" ? ConstantParameter(36) : ConstantParameter(0.5)
            });

            var points = new CircuitGenerationService().GenerateCircuit(session, lap, "vCar", "gLat", "kph", mapping, pdaService,
                false, 1, 0, CircuitShapes.Circle, 0, out var lapDistance);

            Assert.Equal(lapLength, lapDistance);
            // The lap gives 500 points.
            Assert.Equal(500, points.Count);
            // A closed loop of 1000 m with the same curvature throughout: a circle of diameter 1000/pi.
            Assert.Equal(lapLength / Math.PI, points.Max(p => p.X) - points.Min(p => p.X), lapLength / Math.PI * 0.02);
            // Diameter 1000 / pi is about 318.3 m, with a 2% tolerance of about 6.4 m.
            Assert.Equal(lapLength / Math.PI, points.Max(p => p.Y) - points.Min(p => p.Y), lapLength / Math.PI * 0.02);
            // First and last points agree within 1 m, so the loop closes.
            Assert.Equal(points[0].X, points[^1].X, 1.0);
            Assert.Equal(points[0].Y, points[^1].Y, 1.0);
        }

        /// <summary>
        /// A lap that starts from standstill has no turning radius at its first point, which then stays at the start.
        /// </summary>
        [Fact]
        public void ALapStartingFromStandstillStillGivesEveryPoint()
        {
            var sessionKey = CompositeSessionKey.NewKey();
            var mapping = Make<IXAxisMappingInstance>(new()
            {
                ["DisplayUnits"] = _ => "m",
                ["GetLapLength"] = _ => 1000.0,
                ["CalculateTimeFromValue"] = args => (long)(double)args[^1]
            });
            var standstillThenMoving = Make<ICompositePdaAdapter>(new()
            {
                ["GetNextData"] = args =>
                {
                    var times = (long[])args[0];
                    var values = new ParameterValues();
                    // Speed is zero only at time 0 and 36 at every other time.
                    values.AssignData(times.Length, times.Select(t => t == 0 ? 0.0 : 36).ToArray(), times, times.Select(_ => DataStatusType.Sample).ToArray());
                    values.SampleCount = times.Length;
                    return values;
                }
            });
            var pdaService = Make<IPdaService>(new()
            {
                ["GetCompositePda"] = args => (string)args[1] == "vCar" ? standstillThenMoving : ConstantParameter(0.5)
            });

            var points = new CircuitGenerationService().GenerateCircuit(Make<ICompositeSessionController>(new() { ["Key"] = _ => sessionKey }),
                Make<ILap>(new() { ["StartTime"] = _ => 0L }), "vCar", "gLat", "kph", mapping, pdaService, false, 1, 0, CircuitShapes.Circle, 0, out _);

            Assert.Equal(500, points.Count);
            // Zero speed at the first point must not give an infinite or NaN coordinate anywhere.
            Assert.All(points, p => Assert.True(double.IsFinite(p.X) && double.IsFinite(p.Y)));
        }
    }
}
