using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Completes a "$name" channel reference with its application group: a name without ":group"
    /// gets the session's group when the session has exactly one, e.g. "$vCar" becomes
    /// "$vCar:Chassis". Names that already carry a group, or sessions with no single group, keep
    /// the reference as written.
    /// </summary>
    internal sealed class SfdlTokenTransformer
        : ITokenTransformer
    {
        private const char GroupSeparator = ':';

        private readonly IReadOnlyList<string> applicationGroupNames;

        public SfdlTokenTransformer()
            : this(Array.Empty<string>())
        {
        }

        public SfdlTokenTransformer(IReadOnlyList<string> applicationGroupNames)
        {
            this.applicationGroupNames = applicationGroupNames ?? Array.Empty<string>();
        }

        public string Process(string token)
        {
            if (token.IndexOf(GroupSeparator) >= 0 || applicationGroupNames.Count != 1)
            {
                return token;
            }

            return token + GroupSeparator + applicationGroupNames.Single();
        }
    }
}
