/*
 * Holds a team's name, group and id along with an ordered list of App entries built up by AddApp.
 * Access queries search that list by app id or by case-insensitive name. When nothing matches,
 * they fall back to LicenseAccess.Restricted instead of returning null.
 */
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    class Team
    {
        private string name;
        private string group;
        private uint id;
        /// <summary>
        /// Insertion order matters here: lookups return the first matching app, while GetCurrentApp
        /// returns the last one added.
        /// </summary>
        private readonly List<App> applications = new List<App>();

        public Team(string name)
        {
            this.name = name;
        }
        public string Name
        {
            get { return name; }
        }
        public string Group
        {
            get { return group; }
            set { group = value; }
        }
        public uint Id
        {
            get { return id; }
            set { id = value; }
        }
        public void AddApp(string name)
        {
            applications.Add(new App(name));
        }

        /// <summary>
        /// Returns the most recently added app. Enumerable.Last throws InvalidOperationException if
        /// AddApp has never been called.
        /// </summary>
        public App GetCurrentApp()
        {
            return applications.Last();
        }
        public LicenseAccess GetAppIdAccess(uint appid)
        {
            var temp=FindApp(appid);
            // An unknown id yields Restricted, so callers always receive an access value rather
            // than null.
            return (temp != null) ? temp.Access : LicenseAccess.Restricted;
        }
        public LicenseAccess GetAppIdAccess(string appname)
        {
            var temp=FindApp(appname);
            return (temp != null) ? temp.Access : LicenseAccess.Restricted;
        }
 
        private App FindApp(uint appid)
        {
            foreach (var app in applications)
            {
                if (app.AppId == appid)
                    return app;
            }
            return null;
        }
        /// <summary>
        /// Both names are upper-cased before comparing, so "abc" matches "ABC". When several apps
        /// share a name, the first one added wins.
        /// </summary>
        private App FindApp(string appname)
        {
            foreach (var app in applications)
            {
                if (app.Name.ToUpper() == appname.ToUpper())
                    return app;
            }
            return null;
        }
    }
}
