/*
 * License queries keyed by program name: validation of the program, the team and options, expiry
 * and status, and application access checks by team id together with either an app id or an app
 * name.
 */
using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal interface ILicense
    {
        string ActiveTeam { get; }
        uint ActiveId { get; }
        bool ValidateProgram(string name);
        bool ValidateTeam(string name, uint teamid);
        bool ValidateOption(string option);
        DateTime GetExpiry(string name);
        LicenseStatus GetStatus(string name);
        LicenseAccess GetAppIdAccess(string name, uint teamid, uint appid);
        LicenseAccess GetAppIdAccess(string name, uint teamid, string appname);
    }
}
