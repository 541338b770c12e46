using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.UI.ViewModels;
using Xunit;

namespace ZenteRix.Tests.P075
{
    public class SettingsViewModelTests
    {
        [Fact]
        public void CacheSizeBelowItsMinimumKeepsOkDisabledUntilCorrected()
        {
            var viewModel = new CacheOptionsViewModel(new CacheSettings(500, 60));
            Assert.True(viewModel.OkCommand.CanExecute(null));

            viewModel.CacheSize = 50;
            Assert.False(viewModel.IsValid);
            Assert.False(viewModel.OkCommand.CanExecute(null));

            viewModel.CacheSize = 200;
            viewModel.OkCommand.Execute(null);
            Assert.True(viewModel.DialogResult);
            Assert.Equal(200, viewModel.GetSettings().CacheSize);
        }

        [Fact]
        public void EmptyLogFilePathIsReportedAsAnErrorOfThatProperty()
        {
            var viewModel = new LoggingOptionsViewModel(new LoggingSettings(LogLevel.Info, "/tmp/logs", "SqlRace"));
            Assert.False(viewModel.HasErrors);

            viewModel.LogFilePath = "";

            Assert.True(viewModel.HasErrors);
            Assert.Equal(new[] { "Please provide log file path." }, viewModel.GetErrors(nameof(LoggingOptionsViewModel.LogFilePath)));
            Assert.False(viewModel.OkCommand.CanExecute(null));
        }

        [Fact]
        public void TheStoredProfileKindIsShownAndKeptWhenConfirmedUnchanged()
        {
            var viewModel = new PerformanceProfilingOptionsViewModel(new PerformanceProfilingOptions(ProfileKind.Memory));

            Assert.Equal(ProfileKind.Memory, viewModel.ProfilingKind);
            Assert.Equal(ProfileKind.Memory, viewModel.GetSettings().ProfilingKind);
        }
    }
}
