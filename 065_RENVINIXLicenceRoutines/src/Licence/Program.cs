using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.LicenceRoutines.Enumerators;

namespace RENVINIX.LicenceRoutines.Licence
{
    /// <summary>
    /// One program named in the licence, with its term and the teams and consortiums that may use it.
    /// </summary>
    internal class Program
    {
        private readonly List<Team> teams = new List<Team>();
        private readonly List<Consortium> consortiums = new List<Consortium>();

        public Program(string programName)
        {
            this.ProgramName = programName;
        }

        public string ProgramName { get; private set; }

        public string UniqueId { get; set; }

        public bool Enabled { get; set; }

        public LicenceTypes Type { get; set; }

        /// <summary>
        /// The last day of a Weekend or Month licence; an Unlimited licence has none.
        /// </summary>
        public DateTime Expiry { get; set; }

        /// <summary>
        /// A program not enabled is NotSet; a Weekend or Month licence is Expired once its expiry date has passed.
        /// </summary>
        public LicenseStatus Status
        {
            get
            {
                if (!Enabled) return LicenseStatus.NotSet;
                if (Type != LicenceTypes.Unlimited && Expiry < DateTime.Now) return LicenseStatus.Expired;
                return LicenseStatus.Validated;
            }
        }

        public void AddTeam(string name)
        {
            teams.Add(new Team(name));
        }

        public Team GetCurrentTeam()
        {
            return teams.Last();
        }

        public List<Team> GetTeams()
        {
            return teams.ToList();
        }

        public void AddConsortium(string name, uint id)
        {
            consortiums.Add(new Consortium(name, id));
        }

        public Consortium GetCurrentConsortium()
        {
            return consortiums.Last();
        }

        public List<Consortium> GetConsortiums()
        {
            return consortiums.ToList();
        }
    }
}
