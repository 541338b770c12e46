using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Recorders.Common.Configuration;
using ZenteRix.Plugins.Recorders.Common.Configuration.File;
using Xunit;
using DataType = ZenteRix.Plugins.Recorders.Common.Configuration.DataType;

namespace ZenteRix.Tests.P019
{
    /// <summary>
    /// A recorder's JSON configuration file is read by the parser and written by the file
    /// configuration process into a SQLite configuration set: groups, channels, a rational conversion
    /// named after its units and the bit layout of each signal; a session that uses the set sees the
    /// parameters. A conversion of another type than rational is refused.
    /// </summary>
    public class JsonRecorderConfigurationTests
    {
        private const string Json = @"{
  ""Configuration"": { ""Identifier"": ""TcpRecorder"", ""Version"": ""1"" },
  ""Conversions"": { ""speed"": { ""Type"": ""rational"", ""Coefficients"": [0, 1, 0, 0, 0, 1] } },
  ""ATLASParameters"": {
    ""Chassis"": {
      ""Parameters"": {
        ""vCar"": { ""Name"": ""vCar"", ""Description"": ""car speed"", ""Conversion"": ""speed"", ""Units"": ""kph"", ""Format"": ""%5.1f"",
          ""ByteOrder"": ""MsbFirst"", ""PhysicalRange"": { ""Min"": 0, ""Max"": 400 }, ""WarningRange"": { ""Min"": 0, ""Max"": 350 },
          ""Signals"": [ { ""SignalName"": ""vCar"", ""DataSource"": ""Periodic"", ""DataType"": ""Short"", ""Frequency"": 100,
                          ""NumBits"": 16, ""StartByte"": 0, ""StartBit"": 0 } ] }
      },
      ""SubGroups"": {
        ""Wheels"": {
          ""Parameters"": {
            ""nGear"": { ""Name"": ""nGear"", ""Description"": ""gear"", ""Conversion"": ""speed"", ""Units"": """", ""Format"": ""%1.0f"",
              ""ByteOrder"": ""MsbLast"", ""PhysicalRange"": { ""Min"": 0, ""Max"": 8 }, ""WarningRange"": { ""Min"": 0, ""Max"": 8 },
              ""Signals"": [ { ""SignalName"": ""nGear"", ""DataSource"": ""Periodic"", ""DataType"": ""Char"", ""Frequency"": 10,
                              ""NumBits"": 4, ""StartByte"": 2, ""StartBit"": 4 } ] }
          }
        }
      }
    }
  }
}";

        [Fact]
        public void TheJsonConfigurationLoadsIntoAConfigurationSet()
        {
            var (connection, manager) = CreateStore();
            var name = "p019-" + Guid.NewGuid().ToString("N");
            var layouts = new List<ChannelDataInfo>();
            var process = new ConfigurationProcess(connection, name, layouts, new List<string> { "vCar" });

            process.AddConfigurationIntoDatabase(Parse(Json),
                new[] { new ChannelDefinition("SR_PendingPackets", "PendingPackets", "Pending packets in queue", DataType.Int),
                    new ChannelDefinition("SR_Timestamp", "Timestamp", "Timestamp of received data", DataType.LLong) });

            Assert.True(ConfigurationSetManager.CreateConfigurationSetManager().Exists(new DatabaseConnectionInformation(connection), name));
            Assert.Equal(2, layouts.Count);
            // Subgroups are written before the group's own parameters, so nGear gets the first channel.
            Assert.Equal((1u, 100_000_000L, 4u, 2u, 4u), (layouts[0].ChannelId, layouts[0].ChannelFrequency, layouts[0].NumBits, layouts[0].StartByte, layouts[0].StartBit));
            Assert.Equal((2u, 10_000_000L, 16u, 0u), (layouts[1].ChannelId, layouts[1].ChannelFrequency, layouts[1].NumBits, layouts[1].StartByte));
            Assert.Contains("vCar", process.ChannelToParamIdForSessionIdentifier.Values);

            using var clientSession = manager.CreateSession(connection, SessionKey.NewKey(), "Run", new DateTime(2024, 5, 1), "Session");
            clientSession.Session.UseLoggingConfigurationSet(name);
            var vCar = clientSession.Session.GetParameter("vCar:Chassis");
            var nGear = clientSession.Session.GetParameter("nGear:Chassis");
            Assert.Equal(("speed_kph", ByteOrderType.BigEndian, 0xFFFFu), (vCar.ConversionFunctionName, vCar.ByteOrder, vCar.DataBitMask));
            Assert.Equal(("speed", ByteOrderType.LittleEndian, 0xFFu), (nGear.ConversionFunctionName, nGear.ByteOrder, nGear.DataBitMask));
            Assert.Equal(new List<string> { "Wheels:Chassis" }, nGear.GroupIdentifiers);
            Assert.NotNull(clientSession.Session.GetParameter("SR_PendingPackets"));
            // A 64-bit value needs a 64-bit channel; the TCP listener writes its timestamp as a double.
            Assert.Equal(PRIDETIX.SqlRace.Enumerators.DataType.Double64Bit, clientSession.Session.Channels.Single(c => c.Name == "SR_Timestamp").DataType);
        }

        [Fact]
        public void AGroupAfterASiblingWithNestedGroupsHasOnlyItsOwnPath()
        {
            var (connection, manager) = CreateStore();
            var name = "p019-" + Guid.NewGuid().ToString("N");
            new ConfigurationProcess(connection, name, new List<ChannelDataInfo>(), new List<string>()).AddConfigurationIntoDatabase(
                Parse(Json.Replace(@"""SubGroups"": {", @"""SubGroups"": { ""Hubs"": { ""SubGroups"": { ""Inner"": {} } },")), Array.Empty<ChannelDefinition>());

            using var clientSession = manager.CreateSession(connection, SessionKey.NewKey(), "Run", new DateTime(2024, 5, 1), "Session");
            clientSession.Session.UseLoggingConfigurationSet(name);
            Assert.Equal(new List<string> { "Wheels:Chassis" }, clientSession.Session.GetParameter("nGear:Chassis").GroupIdentifiers);
        }

        [Fact]
        public void AConversionOfAnotherTypeIsRefused()
        {
            var (connection, _) = CreateStore();
            var process = new ConfigurationProcess(connection, "p019-" + Guid.NewGuid().ToString("N"), new List<ChannelDataInfo>(), new List<string>());

            Assert.Throws<InvalidDataException>(() => process.AddConfigurationIntoDatabase(Parse(Json.Replace(@"""rational""", @"""text""")),
                Array.Empty<ChannelDefinition>()));
        }

        private static SessionConfiguration Parse(string json)
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("p019-").FullName, "recorder.json");
            File.WriteAllText(file, json);
            return new ConfigurationParser(new Logger(nameof(JsonRecorderConfigurationTests))).LoadConfiguration(file);
        }

        private static (string connection, SessionManager manager) CreateStore()
        {
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(Directory.CreateTempSubdirectory("p019-").FullName, "recorder.ssndb")};Pooling=False";
            var manager = SessionManager.CreateSessionManager();
            // The session creates the store that configuration sets are committed to.
            manager.CreateSession(connection, SessionKey.NewKey(), "Recorder", new DateTime(2024, 5, 1), "Session").Dispose();
            return (connection, manager);
        }
    }
}
