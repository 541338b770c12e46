using System.Collections.Generic;
using AtlasVideoControl;
using Xunit;

namespace ZenteRix.Tests.P001
{
    /// <summary>
    /// The settings dialog turns the chosen stream's name back into its number through FindKeyByValue.
    /// </summary>
    public class DictionaryExtensionsTests
    {
        [Fact]
        public void FindKeyByValue_GivesTheKeyOfTheName_OrTheDefaultWhenNoneMatches()
        {
            var streams = new Dictionary<int, string> { { 0, "None (video file)" }, { 1, "Stream 1" }, { 2, "Stream 2" } };

            Assert.Equal(2, streams.FindKeyByValue("Stream 2"));
            Assert.Equal(0, streams.FindKeyByValue("Stream 9"));
        }
    }
}
