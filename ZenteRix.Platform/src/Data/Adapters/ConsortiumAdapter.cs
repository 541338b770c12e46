using ZenteRix.Api;

namespace ZenteRix.Platform.Data.Adapters
{
    /// <summary>
    /// A consortium given by name and id (for choices that no licence entry stands behind, such as keeping a
    /// session's own consortium).
    /// </summary>
    public sealed class ConsortiumAdapter : IConsortium
    {
        public ConsortiumAdapter(string name, uint id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public uint Id { get; }
    }
}
