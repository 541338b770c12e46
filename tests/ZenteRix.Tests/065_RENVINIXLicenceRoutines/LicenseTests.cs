using System;
using System.IO;
using RENVINIX.LicenceRoutines;
using RENVINIX.LicenceRoutines.Enumerators;
using RENVINIX.LicenceRoutines.Licence;
using Xunit;

namespace ZenteRix.Tests.P065
{
    public class LicenseTests
    {
        private static License LicenceFor(string hardwareId, DateTime expiry)
        {
            var licence = new License { HardwareId = hardwareId };
            licence.AddProgram("ZenteRix");
            var program = licence.GetCurrentProgram();
            program.Enabled = true;
            program.Type = LicenceTypes.Month;
            program.Expiry = expiry;
            return licence;
        }

        [Fact]
        public void ExpiredTrial_IsRefused()
        {
            var licence = LicenceFor("0000-0000-0000-0000-0000-0000-0000-0000", DateTime.Now.AddDays(-1));

            Assert.Equal(LicenseStatus.Expired, licence.GetStatus("ZenteRix"));
            Assert.False(licence.ValidateProgram("ZenteRix"));
        }

        // The machine id comes from Hardware.GetId (WMI). Here WMI throws, so this machine has no id
        // and the licence is refused as one for another machine; on Windows the ids differ.
        [Fact]
        public void LicenceForAnotherMachine_IsRefused()
        {
            var licence = LicenceFor("0000-0000-0000-0000-0000-0000-0000-0000", DateTime.Now.AddDays(10));

            Assert.Equal(LicenseStatus.Invalid, licence.GetStatus("ZenteRix"));
            Assert.False(licence.ValidateProgram("ZenteRix"));
        }

        // The licence file is encrypted and its cipher is not here: a file written by hand in any
        // readable form, naming this machine and every option, is refused, and so is the licence service's option.
        [Fact]
        public void LicenceFileWrittenByHand_IsRefused()
        {
            var file = Path.Combine(Path.GetTempPath(), "p065-" + Guid.NewGuid().ToString("N") + ".lic");
            File.WriteAllText(file, "<Licence HardwareId=\"0000\"><Program Name=\"ZenteRix\" UniqueId=\"1\" Enabled=\"True\" Type=\"Unlimited\" />"
                                    + "<Option Name=\"RTA Data Service Connections\" Enabled=\"True\" /></Licence>");
            try
            {
                Assert.Throws<InvalidDataException>(() => new License(file));
                Assert.False(new ZenteRix.Api.Licensing.LicenceService(file).ValidateLicenceOption("RTA Data Service Connections"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
