using System.Collections.Generic;
using System.Reactive.Concurrency;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using Fake = ZenteRix.Tests.P002.ParameterViewModelTests.Fake;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// The waveform settings page: the stored event tracking setting (a definition's id) is shown as that definition
    /// and written back unchanged.
    /// </summary>
    public class WaveformSettingsEventTrackingTests
    {
        [Fact]
        public void TheStoredIdKeepsItsOwnDefinitionAndNotAnotherContainingIt()
        {
            // The id "12" is also contained in "112".
            string stored = "12";
            // 112 comes first, so a lookup matching on contained text would find it before 12.
            var definitions = new Dictionary<int, IEventDefinition>
            {
                { 112, Fake.Create<IEventDefinition>((name, args) => name == "get_Description" ? "112 Pit entry" : null) },
                { 12, Fake.Create<IEventDefinition>((name, args) => name == "get_Description" ? "12 Lap trigger" : null) },
            };
            var service = Fake.Create<IWaveformConfigurationService>((name, args) =>
            {
                // Records whatever the view model writes back, so the test sees the id it saved.
                if (name == "SetEventTrackingDefinition")
                {
                    stored = (string)args[0];
                }

                return name == "GetEventTrackingDefinition" ? stored : null;
            });

            var viewModel = new WaveformConfigurationViewModel(service,
                Fake.Create<IEventDefinitionProvider>((name, args) => name == "GetAllEventDefinitions" ? definitions : null),
                Fake.Create<IDispatcherSchedulerProvider>((name, args) => name == "get_Dispatcher" ? ImmediateScheduler.Instance : null),
                Fake.Create<IConfigurationService>((name, args) => null));

            // Building the view model writes the setting back, and it must still be "12", not
            // "112".
            Assert.Equal("12", stored);
            Assert.Equal("12 Lap trigger", viewModel.AllEventDefinitions[0]);
        }
    }
}
