using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.FilterDisplay.Common.Extensions
{
    public static class ParameterGroupExtensions
    {
        public static string GetUniqueIdentifier(this IParameterGroup parameterGroup)
        {
            // Non-alarms group - we use a group ID as the identifier.
            if (parameterGroup.ApplicationGroupId != null)
            {
                return parameterGroup.ApplicationGroupId.ToString();
            }

            // no group identifier, but we might be the alarms group.
            if (parameterGroup.Identifier == "Alarms")
            {
                return "Alarms";
            }

            // Neither of the above, so signal that we can't filter on this.
            return null;
        }
    }
}
