using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.Periodic;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    /// <summary>
    /// The serializers of what the session database and its filestreams hold (slot data, slot
    /// deltas, row definitions, events), picked by the version of the data. Registered on first use.
    /// </summary>
    internal static class DatabaseSerializerFactory
    {
        private static readonly Lazy<IVersionSpecificInstanceFactory> Factory = new Lazy<IVersionSpecificInstanceFactory>(CreateFactory);

        public static T GetInstance<T>(Version version)
        {
            return Factory.Value.GetInstance<T>(version);
        }

        private static IVersionSpecificInstanceFactory CreateFactory()
        {
            var factory = new VersionSpecificInstanceFactory();

            factory.RegisterFactory<IDataCompressorV2, DataCompressorV2>(new Version("1.0"), () => new DataCompressorV2());
            factory.RegisterFactory<ISerializerV2<ChannelDeltas>, ChannelDeltasSerializer>(new Version("1.0"), () => new ChannelDeltasSerializer());

            // Row definitions have a 1.0 and a 1.1 layout, as in the session serializers.
            factory.RegisterFactory<ISerializer<RowDataDefinition>, RowDefinitionSerializerV1>(new Version("1.0"), () => new RowDefinitionSerializerV1());
            factory.RegisterFactory<ISerializer<RowDataDefinition>, RowDefinitionSerializerV2>(new Version("1.1"), () => new RowDefinitionSerializerV2());

            factory.RegisterFactory<ISerializer<Event>, EventSerializerV1>(new Version("1.0"), () => new EventSerializerV1());
            factory.RegisterFactory<ISerializer<EventUpdate>, EventUpdateSerializer>(new Version("1.0"), () => new EventUpdateSerializer());

            return factory;
        }
    }
}
