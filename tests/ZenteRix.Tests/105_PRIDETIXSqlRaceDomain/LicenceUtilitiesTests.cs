using System.Text;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.Licensing;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class LicenceUtilitiesTests
    {
        // Licence data named in the settings no longer passes for being there: it must validate,
        // and a licence written by hand does not.
        [Fact]
        public void LicenceDataThatDoesNotValidate_DoesNotLicenceWriting()
        {
            var data = Encoding.UTF8.GetBytes("<Licence HardwareId=\"0000\"><Program Name=\"SQLRace\" Enabled=\"True\" Type=\"Unlimited\" /></Licence>");

            Assert.False(LicenceUtilities.IsLicencedToWrite(new Reader(new LicenceInformation("Team", data))));
        }

        private sealed class Reader : ILicenceReader
        {
            private readonly LicenceInformation licence;

            public Reader(LicenceInformation licence) => this.licence = licence;

            public LicenceInformation GetLicence() => licence;
        }
    }
}
