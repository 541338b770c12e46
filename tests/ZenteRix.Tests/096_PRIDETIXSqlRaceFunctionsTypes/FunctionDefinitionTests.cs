using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Functions.Types;
using Xunit;

namespace ZenteRix.Tests.P096
{
    public class FunctionDefinitionTests
    {
        [Fact]
        public void DefinitionTravelsThroughDataContractWithoutCornerFrequency()
        {
            // Name and group are joined with ":" into the identifier "vCar:Chassis".
            var parameter = FunctionDefinitionOutputParameter.Create("vCar", "Chassis", "speed");
            parameter.ChannelIdList.Add(7);
            parameter.ByteOrder = ByteOrderType.LittleEndian;
            var target = FunctionDefinitionOutputTarget.Create(Guid.NewGuid(), "Data Source=x.ssn", "out");
            target.OutputParameters = new List<FunctionDefinitionOutputParameter> { parameter };
            // CornerFrequency is set but is not part of the data contract; it reads back as 0.
            var definition = new FunctionDefinition
            {
                Id = Guid.NewGuid(),
                Name = "f",
                Units = "kph",
                DisplayMax = 350,
                CornerFrequency = 12.5,
                OutputTargets = new List<FunctionDefinitionOutputTarget> { target }
            };

            var serializer = new DataContractSerializer(typeof(FunctionDefinition));
            using var stream = new MemoryStream();
            serializer.WriteObject(stream, definition);
            // Rewound so the reader starts at the written data.
            stream.Position = 0;
            var copy = (FunctionDefinition)serializer.ReadObject(stream);

            Assert.Equal(definition.Id, copy.Id);
            Assert.Equal("kph", copy.Units);
            Assert.Equal(350, copy.DisplayMax);
            Assert.Equal(0, copy.CornerFrequency);
            var copiedTarget = Assert.Single(copy.OutputTargets);
            Assert.Equal(target.Key, copiedTarget.Key);
            var copiedParameter = Assert.Single(copiedTarget.OutputParameters);
            Assert.Equal("vCar:Chassis", copiedParameter.Identifier);
            Assert.Equal(ByteOrderType.LittleEndian, copiedParameter.ByteOrder);
            // Channel ids come back as an unsigned list with the same values.
            Assert.Equal(new List<uint> { 7 }, copiedParameter.ChannelIdList);
        }
    }
}
