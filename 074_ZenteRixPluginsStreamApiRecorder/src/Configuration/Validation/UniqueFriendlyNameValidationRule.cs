/*
 * Fails validation when a proposed friendly name equals the name of any stream API configuration
 * already in the store, which is resolved through the service locator on each call; otherwise it
 * passes.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Properties;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.Validation
{
    internal class UniqueFriendlyNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string newFriendlyName = (string) value;

            var configurations = ServiceLocator.Resolve<IStreamApiConfigurationStore>().GetStreamApiConfigurations();

            if (configurations.Count == 0)
            {
                return new ValidationResult(true, null);    
            }

            // The comparison is exact and case-sensitive, so with an existing "Test", the value
            // "Test" fails but "test" and "Test " pass.
            if (configurations.Any(x => x.Name == newFriendlyName))
            {
                return new ValidationResult(false, Resources.DuplicateFriendlyNameMessage);
            }
            
            return new ValidationResult(true, null);
        }
    }
}
