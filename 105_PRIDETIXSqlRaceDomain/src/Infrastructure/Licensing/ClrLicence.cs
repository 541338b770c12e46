using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    /// <summary>
    /// Creates a CLR license.
    /// </summary>
    internal class ClrLicence : ILicense
    {
        /// <summary>
        /// Gets or sets the Active Team property.
        /// </summary>
        public string ActiveTeam { get; set; }

        /// <summary>
        /// Gets or sets the Active Id property.
        /// </summary>
        public UInt32 ActiveId { get; set; }

        /// <summary>
        /// Validates the name of the program.
        /// </summary>
        /// <param name="name">
        /// The name of the program.
        /// </param>
        /// <returns>
        /// True if the program is validated, false if not.
        /// </returns>
        public bool ValidateProgram(string name)
        {
            return true;
        }

        /// <summary>
        /// Validates the name of the team.
        /// </summary>
        /// <param name="name">
        /// The name of the team.
        /// </param>
        /// <param name="teamid">
        /// The id of the team.
        /// </param>
        /// <returns>
        /// True if the team is validated, false if not.
        /// </returns>
        public bool ValidateTeam(string name, UInt32 teamid)
        {
            return true;
        }

        /// <summary>
        /// Validates the option is available
        /// </summary>
        /// <param name="option">
        /// Option to validate
        /// </param>
        /// <returns>
        /// True if the option is validated, false if not.
        /// </returns>
        public bool ValidateOption(string option)
        {
            return true;
        }

        /// <summary>
        /// Gets the expiry date.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// The expiry date.
        /// </returns>
        public DateTime GetExpiry(string name)
        {
            // The expiry is computed on each call as one year from the current local time, so it
            // never falls due.
            return DateTime.Now.AddYears(1);
        }

        /// <summary>
        /// Gets the status of a licensed application.
        /// </summary>
        /// <returns>
        /// The application status.
        /// </returns>
        public LicenseStatus GetStatus(string name)
        {
            return LicenseStatus.Validated;
        }

        /// <summary>
        /// Gets the status of the app id.
        /// </summary>
        /// <returns>
        /// The app Id status.
        /// </returns>
        public LicenseAccess GetAppIdAccess(string name, UInt32 teamid, UInt32 appid)
        {
            return LicenseAccess.Always;
        }

        /// <summary>
        /// Gets the status of the App ID.
        /// </summary>
        /// <returns>
        /// The app id status.
        /// </returns>
        public LicenseAccess GetAppIdAccess(string name, UInt32 teamid, string appname)
        {
            return LicenseAccess.Always;
        }
    }
}
