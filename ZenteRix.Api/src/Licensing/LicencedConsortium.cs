using RENVINIX.LicenceRoutines.Licence;

namespace ZenteRix.Api.Licensing
{
    /// <summary>
    /// A consortium that the licence file names, as <see cref="IConsortium"/>.
    /// </summary>
    internal sealed class LicencedConsortium : IConsortium
    {
        private readonly Consortium consortium;

        public LicencedConsortium(Consortium consortium)
        {
            this.consortium = consortium;
        }

        public string Name => consortium.Name;

        public uint Id => consortium.Id;
    }
}
