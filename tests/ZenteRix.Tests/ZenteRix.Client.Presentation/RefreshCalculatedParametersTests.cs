using Xunit;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Presentation.Displays;

namespace ZenteRix.Tests.ClientPresentation
{
    public sealed class RefreshCalculatedParametersTests
    {
        private sealed class CountingDisplayViewModel : DisplayViewModelBase
        {
            public CountingDisplayViewModel(ISignalBus signalBus, IActiveDisplayManager activeDisplayManager)
                : base(null, signalBus, null, null, null, null, null, activeDisplayManager, null, null, null, null, null, null, null)
            {
            }

            public int Refreshes { get; private set; }

            /// <summary>
            /// Counts reads instead of reading data, so the tests can see which displays were
            /// refreshed.
            /// </summary>
            protected override void RefreshData() => Refreshes++;
        }

        /// <summary>
        /// Tools / Refresh calculated parameters: "In current display" reads the active display's data again, "For entire
        /// workbook" every display's.
        /// </summary>
        [Fact]
        public void RefreshReachesTheActiveDisplayOrEveryDisplay()
        {
            var signalBus = new SignalBus();
            var activeDisplayManager = new ActiveDisplayManager(signalBus);
            var active = new CountingDisplayViewModel(signalBus, activeDisplayManager);
            var other = new CountingDisplayViewModel(signalBus, activeDisplayManager);
            activeDisplayManager.SetActiveDisplay(active);

            signalBus.Send(new RefreshCalculatedParametersOnDisplay(RefreshCalculatedParametersMode.CurrentDisplay));
            // CurrentDisplay reaches only the active display.
            Assert.Equal((1, 0), (active.Refreshes, other.Refreshes));

            signalBus.Send(new RefreshCalculatedParametersOnDisplay(RefreshCalculatedParametersMode.EntireWorkbook));
            // Counts are cumulative: EntireWorkbook adds one to each display, active included.
            Assert.Equal((2, 1), (active.Refreshes, other.Refreshes));
        }
    }
}
