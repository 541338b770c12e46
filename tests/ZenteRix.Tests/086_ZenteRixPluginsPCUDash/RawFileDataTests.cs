using Xunit;
using ZenteRix.Plugins.PCUDash.Models;

namespace ZenteRix.Tests.P086
{
    public class RawFileDataTests
    {
        /// <summary>
        /// This is 32 hexadecimal characters, used as an MD5-style file name.
        /// </summary>
        private const string Md5Name = "0123456789abcdef0123456789abcdef";

        [Fact]
        public void PlainNameLeadsTheDisplayNameAndMd5NamesFollowInParentheses()
        {
            var data = new RawFileData("/dash/lap1.raw", Md5Name);
            data.AddPath("/dash/" + Md5Name + ".raw");

            // DisplayName puts a space before the parenthesis and FullName does not. The plain
            // name leads in both.
            Assert.Equal("lap1 (" + Md5Name + ")", data.DisplayName);
            Assert.Equal("lap1(" + Md5Name + ")", data.FullName);
            // Files are matched by name without folder or extension.
            Assert.Equal(new[] { "/dash/lap1.raw" }, data.ContainedFileNames("/other/LAP1.bin"));
        }
    }
}
