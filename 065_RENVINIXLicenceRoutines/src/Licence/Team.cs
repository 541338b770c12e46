using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.LicenceRoutines.Enumerators;

namespace RENVINIX.LicenceRoutines.Licence
{
    /// <summary>
    /// Licence data for one team of a program, holding the applications added to it in order.
    /// </summary>
    internal class Team
    {
        private readonly List<App> applications = new List<App>();

        public Team(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public uint Id { get; set; }

        public void AddApp(string name)
        {
            applications.Add(new App(name));
        }

        /// <summary>
        /// The current app is the last one added.
        /// </summary>
        public App GetCurrentApp()
        {
            return applications.Last();
        }

        public List<App> GetApps()
        {
            return applications.ToList();
        }

        /// <summary>
        /// An app the team does not hold is Restricted, as in the SQL Race licence team.
        /// </summary>
        public LicenseAccess GetAppIdAccess(uint appid)
        {
            var app = applications.FirstOrDefault(a => a.AppId == appid);
            return app != null ? app.Access : LicenseAccess.Restricted;
        }

        public LicenseAccess GetAppIdAccess(string appname)
        {
            var app = applications.FirstOrDefault(a => a.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));
            return app != null ? app.Access : LicenseAccess.Restricted;
        }
    }
}
