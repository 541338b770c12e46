using SELNEVO.Configuration.Builder;
using Xunit;

namespace ZenteRix.Tests.P026
{
    public class ConfigurationBuilderTests
    {
        [Fact]
        public void ParameterNamingUndefinedConversion_IsRefused()
        {
            var app = new ApplicationBuilder("Chassis");
            // The application defines no conversion, so a parameter that names one is refused when
            // it is built.
            app.ChildParameters.Add(new ParameterBuilder("vCar:Chassis", "vCar", "Car speed") { ConversionName = "Nope:Chassis" });

            var ex = Assert.Throws<ConfigurationValidationException>(() => app.BuildConfiguration());
            Assert.Contains("undefined conversion 'Nope:Chassis'", ex.Message);
        }

        [Fact]
        public void OwnDefaultConversion_WithAParameterNamingTheDefault_IsBuilt()
        {
            var app = new ApplicationBuilder("Chassis");
            app.Conversions.Add(RationalConversionBuilder.OneToOne("1to1:Chassis", "kph", "%5.1f"));
            // The parameter names "1to1" without the application suffix; the build still accepts
            // it and keeps the one conversion defined as "1to1:Chassis".
            app.ChildParameters.Add(new ParameterBuilder("vCar:Chassis", "vCar", "Car speed") { ConversionName = "1to1" });

            Assert.Equal("kph", Assert.Single(app.BuildConfiguration().GetConversions()).Unit);
        }
    }
}
