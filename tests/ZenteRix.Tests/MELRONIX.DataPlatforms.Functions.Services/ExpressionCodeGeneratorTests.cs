using System;
using MELRONIX.DataPlatforms.Functions.Internal.Virtuals.Fdl.PostProcessing;
using MELRONIX.DataPlatforms.Functions.Services.SECU;
using MELRONIX.DataPlatforms.Functions.Services.Virtuals;
using PRIDETIX.SqlRace.Enumerators;
using Xunit;

namespace ZenteRix.Tests.MelronixFunctionsServices
{
    public class ExpressionCodeGeneratorTests
    {
        /// <summary>
        /// The tree reads: parameter 0 &gt; Abs(-parameter 1). Parameter indices are positions in
        /// parameterIdentifiers.
        /// </summary>
        private const string Json =
            "{\"parameterIdentifiers\":[\"vCar:Chassis\",\"nEngine:Chassis\"]," +
            "\"code\":{\"kind\":\"Binary\",\"operator\":\">\"," +
            "\"left\":{\"kind\":\"Parameter\",\"index\":0}," +
            "\"right\":{\"kind\":\"Function\",\"name\":\"Abs\",\"arguments\":[{\"kind\":\"Unary\",\"operator\":\"-\",\"operand\":{\"kind\":\"Parameter\",\"index\":1}}]}}}";

        [Fact]
        public void ExpressionTreeJsonBecomesTheFunctionSource()
        {
            var expression = new ExpressionJsonSerializer().Deserialize(Json);

            var source = new ExpressionCodeGenerator().Generate(expression.Code);

            Assert.Equal(new[] { "vCar:Chassis", "nEngine:Chassis" }, expression.ParameterIdentifiers);
            // The boolean comparison is emitted as a 1.0 or 0.0 result.
            Assert.Contains("return (dataValues[0] > Math.Abs((-dataValues[1])) ? 1.0 : 0.0);", source);
            Assert.Contains("public class FunctionTemplate : IVirtualTemplate", source);
        }

        [Fact]
        public void UnknownNodeKindIsRefused()
        {
            // Lambda is a kind the generator has no case for. Generate must throw
            // NotSupportedException for it.
            var node = new ExpressionNode { Kind = "Lambda" };

            Assert.Throws<NotSupportedException>(() => new ExpressionCodeGenerator().Generate(node));
        }

        [Fact]
        public void ExpressionTreesHaveNoTextLanguage()
        {
            Assert.Equal(FunctionLanguage.Sfdl, LanguageType.Sfdl.ToMa());
            // ExpressionTree has no FunctionLanguage counterpart, so ToMa throws instead of
            // mapping it.
            Assert.Throws<ArgumentOutOfRangeException>(() => LanguageType.ExpressionTree.ToMa());
        }
    }
}
