/*
 * A WPF ValidationRule that rejects a friendly name already used in the connection store, which it
 * resolves through ServiceLocator on every validation. Only the entered value is trimmed. The
 * comparison uses string equality, so it is ordinal and case-sensitive.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Plugins.TelraVex.Properties;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.TelraVex.Validation
{
    internal class UniqueFriendlyNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var friendlyName = value as string;
            var friendlyNameExists = ServiceLocator.Resolve<INASCARServerConnectionStore>().GetConnectionsList().Any(c => c.FriendlyName == friendlyName?.Trim());

            bool result = !friendlyNameExists;

            return new ValidationResult(result, result ? null : Resources.FriendlyNameDuplicateErrorMessage);
        }
    }
}
