/*
 * Holds one application's name, an id kept as a single-bit value, and an access level parsed from
 * text.
 */
using RENVINIX.LicenceRoutines.Enumerators;

namespace RENVINIX.LicenceRoutines.Licence
{
    internal class App
    {
        private uint id;

        public App(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public LicenseAccess Access { get; private set; }


        /// <summary>
        /// Until the setter runs, the getter returns 0, a value the setter never stores.
        /// </summary>
        public uint AppId
        {

            get
            {
                return this.id;
            }
            set
            {
                // Maps 0, 1, 2 and 3 to 1, 2, 4 and 32768, and any other value to 1. For example,
                // 7 stores 1.
                switch (value)
                {
                    case 0: this.id = 1u; break;
                    case 1: this.id = 2u; break;
                    case 2: this.id = 4u; break;
                    case 3: this.id = 32768u; break;
                    default: this.id = 1u; break;
                }
            }
        }


        public void SetAccess(string accessLevel)
        {
            // The match is exact and case-sensitive. Only "True" and "Blocked" give Always and
            // Blocked. "true", null and every other value give Restricted.
            switch (accessLevel)
            {
                case "True":
                    Access = LicenseAccess.Always;
                    break;
                case "Blocked":
                    Access = LicenseAccess.Blocked;
                    break;
                case "False":
                    Access = LicenseAccess.Restricted;
                    break;
                default:
                    Access = LicenseAccess.Restricted;
                    break;
            }
        }
    }
}
