using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;
using ZenteRix.Api.Model;
using ZenteRix.Api.Timers;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using ZenteRix.Plugins.CountdownTimerDisplay.ViewModel;

namespace ZenteRix.Tests.P013
{
    public class CountdownTimerDisplayViewModelTests
    {
        private sealed class ManualTimer : ITimer
        {
            public event EventHandler<TimerEventArgs> Elapsed;

            public bool Enabled { get; set; }

            public long Interval { get; set; }

            public void Tick() => Elapsed?.Invoke(this, new TimerEventArgs(DateTime.Now));

            public void Dispose()
            {
            }
        }

        // The view model's constructor hands its menu collection to WPF's binding engine, which does not run here:
        // the view model gets the timer its factory would have made and the display model the host would set.
        private static (CountdownTimerDisplayViewModel ViewModel, ManualTimer Timer) CreateViewModel()
        {
            // The constructor does not run, so neither field initialisers nor subscriptions exist.
            // Everything the tests use is set here.
            var viewModel = (CountdownTimerDisplayViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CountdownTimerDisplayViewModel));
            var timer = new ManualTimer();
            Type type = typeof(CountdownTimerDisplayViewModel);
            // The names of private members are only checked at run time, so renaming them breaks
            // this helper.
            type.GetField("countdownTimer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewModel, timer);
            MethodInfo handler = type.GetMethod("HandleTimerElapsed", BindingFlags.Instance | BindingFlags.NonPublic);
            timer.Elapsed += (EventHandler<TimerEventArgs>)handler.CreateDelegate(typeof(EventHandler<TimerEventArgs>), viewModel);
            viewModel.SetModel(new Display());
            return (viewModel, timer);
        }

        [Fact]
        public void Countdown_ShowsTheTimeLeftUntilTheExpiryAndStopsOnceExpired()
        {
            var (viewModel, timer) = CreateViewModel();
            DateTime now = DateTime.Now;

            // Hour + 2 must stay on the same day, so this part is skipped from 22:00.
            if (now.Hour < 22)
            {
                viewModel.TimerExpiryHour = now.Hour + 2;
                // Setting an expiry starts the timer.
                Assert.True(timer.Enabled);
                timer.Tick();

                TimeSpan left = DateTime.Today.AddHours(now.Hour + 2) - DateTime.Now;
                // Only hours and minutes are compared: at 14:20:05 with the expiry at 16:00 it
                // shows 01:39.
                Assert.Equal($"{left.Hours:D2}:{left.Minutes:D2}", viewModel.CountDownDisplayValue.Substring(0, 5));
                Assert.Equal("Until Expiry", viewModel.CountDownDescriptionDisplayValue);
            }

            // Midnight today has always passed: the countdown shows its expiry text and the timer stops.
            viewModel.TimerExpiryHour = 0;
            viewModel.TimerExpiryMinute = 0;
            // The timer is re-enabled so that the tick stopping it can be seen.
            timer.Enabled = true;
            timer.Tick();

            Assert.Equal("00:00:00", viewModel.CountDownDisplayValue);
            Assert.Equal("Completed", viewModel.CountDownDescriptionDisplayValue);
            Assert.False(timer.Enabled);
        }

        [Fact]
        public void TimeOfDay_ShowsTheClockShiftedByTheOffset()
        {
            var (viewModel, timer) = CreateViewModel();
            viewModel.TimerMode = PluginDisplayPropertyOptions.CountdownTimerMode.timerOfDay;
            // Together the offsets make minus 30 minutes, so 10:00:00 shows 09:30:00.
            viewModel.TimerOffsetHour = -1;
            viewModel.TimerOffsetMinute = 30;

            DateTime before = DateTime.Now.AddMinutes(-30);
            timer.Tick();
            DateTime after = DateTime.Now.AddMinutes(-30);

            // Either reading is accepted in case a second boundary passes during Tick.
            Assert.Contains(viewModel.CountDownDisplayValue, new[] { before.ToString("HH:mm:ss"), after.ToString("HH:mm:ss") });
            // In time-of-day mode the timer keeps running.
            Assert.True(timer.Enabled);
        }
    }
}
