using RENVINIX.LicenceRoutines.Enumerators;
using System;
using System.Collections.Generic;

namespace RENVINIX.LicenceRoutines.Licence
{
    /// <summary>
    /// This Interface is used to connect to the encrypted licence
    /// </summary>
    internal interface ILicense
    {
        #region info

        /// <summary>
        /// Obtain the activated team
        /// </summary>
        string ActiveTeam { get; }
        /// <summary>
        /// Obtain the id of team selected
        /// </summary>
        uint ActiveId { get; }

        #endregion
        #region API

        /// <summary>
        /// Validate if the licence is valid for the current program
        /// </summary>
        /// <param name="name">Program to be validated</param>
        /// <returns>
        /// <list type="bullet">
        /// <item>True: the Programname is matching the registered one</item>
        /// <item>False: the Programname is not matching the registered one</item>
        /// </list>
        /// </returns>
        bool ValidateProgram(string name);
        /// <summary>
        /// Validate the current licence games team, only if ActiveTeam is set.
        /// </summary>
        /// <param name="name">Program to be validated</param>
        /// <param name="teamid">Team ID to be validated</param>
        /// <returns></returns>
        bool ValidateTeam(string name, uint teamid);
        /// <summary>
        /// Validate the licence option avaibility, only if ActiveTeam is set.
        /// </summary>
        /// <param name="option">Option in the options section to be validated</param>
        /// <returns>
        /// Validation:
        /// <list type="bullet">
        /// <item>True: The licence exists and is enabled</item>
        /// <item>False: The licence does not exist or is disabled</item>        
        /// </list>
        /// </returns>
        bool ValidateOption(string option);
        /// <summary>
        /// Obtain the expiry date for the trial licence
        /// </summary>
        /// <param name="name">Programname of the trial licence to obtain the date.</param>
        /// <returns>The expiry date of the trial licence</returns>
        DateTime GetExpiry(string name);
        /// <summary>
        /// Check the licence for its current status.
        /// </summary>
        /// <param name="name">name of the licence</param>
        /// <returns>Returns the current status of the licence.</returns>
        LicenseStatus GetStatus(string name);
        /// <summary>
        /// Team Id to select access
        /// </summary>
        /// <param name="name">name of the licence</param>
        /// <param name="teamid">team id in the licence</param>
        /// <param name="appid">app id in the licence</param>
        /// <returns>Access to the application</returns>
        LicenseAccess GetAppIdAccess(string name, uint teamid, uint appid);
        /// <summary>
        /// Team Id to select access
        /// </summary>
        /// <param name="name">name of the licence</param>
        /// <param name="teamid">team id in the licence</param>
        /// <param name="appname">app name in the licence(attribute name)</param>
        /// <returns>Access to the application</returns>
        LicenseAccess GetAppIdAccess(string name, uint teamid, string appname);
        /// <summary>
        /// Obtain the program list from the licence to launch them
        /// </summary>
        /// <returns>List of programs available</returns>
        List<Program> GetPrograms();

        #endregion
    }
}
