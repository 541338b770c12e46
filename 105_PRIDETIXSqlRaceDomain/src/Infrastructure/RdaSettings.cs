/*
 * Holds, for one application name, whether its parameters are all restricted, all unrestricted, or
 * restricted apart from a named list, and turns that state to and from one string. The string
 * constructor decodes that form and the other two constructors set the state directly.
 * GetStringValue encodes the state back, and GetRda answers for a single parameter identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal class RdaSettings
    {
        private RdaSetting rdaSetting;

        public RdaSettings(string applicationName, string rdaSettingValue)
        {
            ApplicationName = applicationName; 
            DecodeRdaSetting(rdaSettingValue);
        }

        public RdaSettings(string applicationName, RdaSetting rdaSetting)
        {
            this.rdaSetting = rdaSetting;
            ApplicationName = applicationName;
            ListParameters = new List<string>();
            NonListParameters = new List<string>();
        }

        public RdaSettings(string applicationName, List<string> listParameters, List<string> nonListParameters)
        {
            ApplicationName = applicationName;
            ListParameters = listParameters;
            NonListParameters = nonListParameters;
            rdaSetting = RdaSetting.SomeParametersAreRestricted;
        }

        public string ApplicationName { get; private set; }

        public List<string> ListParameters { get; private set; }

        public List<string> NonListParameters { get; private set; }

        internal RdaSetting RdaSetting { 
            get
            {
                return rdaSetting;
            }
        }

        /// <summary>
        /// Any value other than the two enum names is read as a comma-separated list of parameter
        /// identifiers with empty entries dropped, so "a,,b" gives [a, b]. The two whole-set cases
        /// leave both lists null, which is why ToString checks for null.
        /// </summary>
        private void DecodeRdaSetting(string rdaSettingValue)
        {
            if (rdaSettingValue == RdaSetting.AllParametersAreUnrestricted.ToString())
            {
                rdaSetting = RdaSetting.AllParametersAreUnrestricted;
                return;
            }

            if (rdaSettingValue == RdaSetting.AllParametersAreRestricted.ToString())
            {
                rdaSetting = RdaSetting.AllParametersAreRestricted;
                return;
            }

            rdaSetting = RdaSetting.SomeParametersAreRestricted;
            ListParameters = rdaSettingValue.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Each list entry gets a trailing comma, so [a, b] becomes "a,b,". DecodeRdaSetting drops
        /// the empty last entry, which gives the same list back. NonListParameters is not written.
        /// </summary>
        public string GetStringValue()
        {
            switch (rdaSetting)
            {
                case RdaSetting.AllParametersAreRestricted:
                case RdaSetting.AllParametersAreUnrestricted:
                    return rdaSetting.ToString();
                default:
                    var builder = new System.Text.StringBuilder();
                    ListParameters.ForEach(x => builder.Append(x + ","));
                    return builder.ToString();
            }
        }

        /// <summary>
        /// True means restricted, so in the partial case a listed identifier returns false and
        /// every other identifier returns true.
        /// </summary>
        public bool GetRda(string parameterIdentifier)
        {
            switch (rdaSetting)
            {
                case RdaSetting.AllParametersAreRestricted:
                    return true;
                case RdaSetting.AllParametersAreUnrestricted:
                    return false;
                default:
                    return !ListParameters.Contains(parameterIdentifier);
            }
        }
        
        public override string ToString()
        {
            var nonRestrictedCount = ListParameters != null ? ListParameters.Count : 0;

            return string.Format(
                "ApplicationName {0}, RdaSetting {1}, ListParameters.Count {2}",
                ApplicationName,
                RdaSetting,
                nonRestrictedCount);
        }
    }
}
