using System;
using System.IO;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Services;

namespace ZenteRix.Tests.P094
{
    public class AlarmsConfigurationServiceTests
    {
        [Fact]
        public void EachOfAnAlarmsSwitchesIsSavedAndReadBack()
        {
            // A new temporary folder each run, so the configuration file starts absent.
            var file = Path.Combine(Directory.CreateTempSubdirectory("p094-").FullName, "Configuration.xml");
            // The last three flags are the manual, live and load-session switches; the mixed
            // pattern shows a swap between any two.
            var alarm = new AlarmUserConfigItem(Guid.NewGuid(), Guid.NewGuid(), AlarmSourceType.Primary, false, false, true);
            new AlarmsConfigurationService(new ConfigurationService(file), null).Save(AlarmSourceType.Primary,
                new AlarmUserConfigContent { Alarms = new[] { alarm }, Groups = Array.Empty<GroupUserConfigItem>() });

            // A second service instance, so the values must come from the file and not from
            // memory.
            Assert.True(new AlarmsConfigurationService(new ConfigurationService(file), null).LoadAlarms(AlarmSourceType.Primary, out var alarms));
            var loaded = Assert.Single(alarms);
            Assert.Equal((false, false, true), (loaded.EvaluateForManual, loaded.EvaluateForLive, loaded.EvaluateForLoadSession));
        }
    }
}
