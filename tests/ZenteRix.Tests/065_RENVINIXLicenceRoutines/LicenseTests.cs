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

        [Fact]
        public void UnreadableFile_IsRefused()
        {
            var file = Path.Combine(Path.GetTempPath(), "p065-" + Guid.NewGuid().ToString("N") + ".lic");
            File.WriteAllText(file, "not a licence");
            try
            {
                Assert.Throws<InvalidDataException>(() => new License(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
