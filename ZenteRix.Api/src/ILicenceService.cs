using System.Collections.Generic;

namespace ZenteRix.Api
{
    /// <summary>
    /// Answers from the user's licence which options of the program are licensed.
    /// </summary>
    public interface ILicenceService
    {
        /// <summary>
        /// The team the licence is held for; empty when there is no valid licence.
        /// </summary>
        string LicenceOwnerName { get; }

        /// <summary>
        /// True only when a licence for this machine is held, a team is chosen and the option is enabled in it.
        /// </summary>
        bool ValidateLicenceOption(string licenceOption);

        /// <summary>
        /// The consortiums the licence names (a new list each call); empty when there is no valid licence.
        /// </summary>
        IList<IConsortium> GetLicenceConsortiums();
    }
}
