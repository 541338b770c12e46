using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using MELRONIX.DataPlatforms.DataRecorder.Core;
using Xunit;

namespace ZenteRix.Tests.P100
{
    public class BaseConfigTests
    {
        /// <summary>
        /// Validation combines the attribute rules with the rules this class adds.
        /// </summary>
        private sealed class RecorderConfig : BaseConfig
        {
            [Required]
            public string Name { get; set; }

            [Range(1, 100)]
            public int BufferCapacity { get; set; }

            /// <summary>
            /// Runs in addition to the attribute checks, and its results are added to theirs.
            /// </summary>
            protected override IEnumerable<ValidationResult> ValidateConfigurationInternal()
            {
                if (BufferCapacity > 50 && Name == "small")
                {
                    yield return new ValidationResult("a small recorder takes at most 50 items");
                }
            }
        }

        [Fact]
        public void AttributeFailuresAndOwnRulesAreReportedTogether()
        {
            // Null fails Required and 0 is outside 1-100. That makes two results; the name-based
            // rule does not apply.
            var config = new RecorderConfig { Name = null, BufferCapacity = 0 };
            var results = config.Validate(new ValidationContext(config)).ToList();
            Assert.Equal(2, results.Count);

            // 200 fails the range, and "small" above 50 fails the own rule. The name passes, so
            // again two results.
            var small = new RecorderConfig { Name = "small", BufferCapacity = 200 };
            var smallResults = small.Validate(new ValidationContext(small)).Select(x => x.ErrorMessage).ToList();
            Assert.Equal(2, smallResults.Count);
            Assert.Contains("a small recorder takes at most 50 items", smallResults);
        }
    }
}
