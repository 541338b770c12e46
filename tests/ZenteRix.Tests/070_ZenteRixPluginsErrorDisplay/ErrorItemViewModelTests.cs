using System.Collections.Generic;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Plugins.ErrorDisplay.Models;
using ZenteRix.Plugins.ErrorDisplay.ViewModels;

namespace ZenteRix.Tests.P070
{
    public class ErrorItemViewModelTests
    {
        [Fact]
        public void AnErrorShowsTheStatusInForceAtThePlaybackTimeAndIsFoundBySearchOnItsNameDescriptionOrStatus()
        {
            // The error turns current at 100 and logged at 300.
            var errorData = new ErrorData("E12 Overheat", "Brake temperature high", "Brakes", 100,
                new Dictionary<long, ErrorStatus> { [100] = ErrorStatus.ErrorCurrent, [300] = ErrorStatus.ErrorLogged });
            // Time 50 is before the first status change and inside the 0 to 1000 lap, so the error
            // shows as forthcoming.
            var item = new ErrorItemViewModelFactory().Create(CompositeSessionKey.NewKey(), errorData, new CurrentLapTime(50, 0, 1000));

            Assert.Equal(DisplayErrorStatus.Forthcoming, item.Status);
            Assert.True(item.ErrorIsForthcomingAndTimeIsWithinLap);

            // 200 lies between 100 and 300, so the status in force is ErrorCurrent.
            item.CurrentTime = new CurrentLapTime(200, 0, 1000);
            Assert.Equal(DisplayErrorStatus.Current, item.Status);

            item.CurrentTime = new CurrentLapTime(300, 0, 1000);
            Assert.Equal(DisplayErrorStatus.Logged, item.Status);
            Assert.True(item.ErrorIsLoggedAndCurrentTimeIsWithinLap);

            // A blank search matches. "current" fails because the shown status is now Logged, and
            // the third argument is not searched.
            Assert.True(item.Matches(" "));
            Assert.True(item.Matches("overheat"));
            Assert.True(item.Matches("TEMPERATURE"));
            Assert.True(item.Matches("logged"));
            Assert.False(item.Matches("current"));
            Assert.False(item.Matches("Brakes"));
        }
    }
}
