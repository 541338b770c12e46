/*
 * Holds an application's name, a numeric id and an access level, translating an input id code and
 * a text access setting into stored values.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal class App
    {
        private string name;
        private uint id;
        private LicenseAccess access;
        
        public App(string name)
        {
            this.name = name;    
        }
        
        public string Name
        {
            get { return name; }
        }
        
        public uint AppId
        {
            get { return id; }
            // Stores a different value than assigned: 1 becomes 2, 2 becomes 4, 3 becomes 32768
            // and any other input becomes 1, so setting 1 then reading gives 2; unset, it reads 0.
            set
            {
                switch (value)
                {
                    case 1:
                        id = 2;
                        break;
                    case 2:
                        id = 4;
                        break;
                    case 3:
                        id = 32768;
                        break;
                    default:
                        id = 1;
                        break;
                }
            }
        }
        
        public LicenseAccess Access
        {
            get { return access; }
        }
        
        public void SetAccess(string accessLevel)
        {
            // Matching is exact and case-sensitive, so "true" or null falls to the default.
            switch(accessLevel)
            {
                case "True":
                    access = LicenseAccess.Always;
                    break;
                    
                case "Blocked":
                    access = LicenseAccess.Blocked;
                    break;
                    
                // Only "True" and "Blocked" select levels other than Restricted.
                case "False":
                    access = LicenseAccess.Restricted;
                    break;
                    
                default:
                    access = LicenseAccess.Restricted;
                    break;
            }
        }
    }
}
