using ZenteRix.Api.Utilities;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="ICanInstance"/> over a CAN message of a loaded SQL Race session.
    /// </summary>
    public sealed class SqlRaceCanInstance : ICanInstance
    {
        public SqlRaceCanInstance(PRIDETIX.SqlRace.Domain.Repositories.CAN.CanInstance canInstance)
        {
            CanInstance = canInstance;
        }

        public PRIDETIX.SqlRace.Domain.Repositories.CAN.CanInstance CanInstance { get; }

        public uint CanId => CanInstance.CanId;

        public byte[] Message => CanInstance.Message;
    }
}
