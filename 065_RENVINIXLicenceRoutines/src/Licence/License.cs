using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENVINIX.LicenceRoutines.Enumerators;

namespace RENVINIX.LicenceRoutines.Licence
{
    /// <summary>
    /// The licence of one machine: the programs it names, with their teams, consortiums and apps,
    /// and the options it enables. The licence file is encrypted (ILicense) and its cipher is not
    /// here, so a licence file is neither read nor written: licences are held in memory only.
    /// A licence whose HardwareId is not this machine's id (Hardware.GetId) is refused.
    /// </summary>
    internal class License : ILicense
    {
        /// <summary>
        /// The settings key under HKCU\SOFTWARE that holds the Licencing values.
        /// </summary>
        public const string RegistryLocation = "DorroTor Electronic Systems";

        private readonly List<Program> programs = new List<Program>();
        private readonly Dictionary<string, bool> options = new Dictionary<string, bool>();

        /// <summary>
        /// An empty licence, into which licence files are merged.
        /// </summary>
        public License()
        {
        }

        /// <summary>
        /// Reads a licence file. A missing file throws FileNotFoundException; any other is refused as its data is.
        /// </summary>
        public License(string file)
            : this(File.ReadAllBytes(file))
        {
        }

        /// <summary>
        /// Reads licence data (the licence file's bytes). The data is encrypted and its cipher is not
        /// here, so it is refused with InvalidDataException.
        /// </summary>
        internal License(byte[] data)
        {
            throw new InvalidDataException("The licence is encrypted and its cipher is not available: it cannot be read.");
        }

        /// <summary>
        /// Where the licence manager keeps the licence file: Licence.lic in the user's application data, under RegistryLocation.
        /// </summary>
        public static string LicenceFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), RegistryLocation, "Licence.lic"); }
        }

        /// <summary>
        /// The id of the machine the licence is for.
        /// </summary>
        public string HardwareId { get; set; }

        /// <summary>
        /// The team chosen in the settings (the Team value under RegistryLocation), set by the program holding the licence.
        /// </summary>
        public string ActiveTeam { get; set; }

        /// <summary>
        /// The id that the licence gives the active team; 0 when no program names it.
        /// </summary>
        public uint ActiveId
        {
            get
            {
                return programs.SelectMany(p => p.GetTeams())
                               .Where(t => t.Name == ActiveTeam)
                               .Select(t => t.Id)
                               .FirstOrDefault();
            }
        }

        public void AddProgram(string name)
        {
            programs.Add(new Program(name));
        }

        public Program GetCurrentProgram()
        {
            return programs.Last();
        }

        /// <summary>
        /// Returns a new list, so that programs can be removed while it is walked.
        /// </summary>
        public List<Program> GetPrograms()
        {
            return programs.ToList();
        }

        public void Remove(Program program)
        {
            programs.Remove(program);
        }

        /// <summary>
        /// Adds the programs and options of another licence to this one.
        /// </summary>
        public void Merge(License other)
        {
            programs.AddRange(other.programs);
            foreach (var option in other.options)
            {
                options[option.Key] = option.Value;
            }
        }

        public bool ValidateProgram(string name)
        {
            return GetStatus(name) == LicenseStatus.Validated;
        }

        public bool ValidateTeam(string name, uint teamid)
        {
            return !string.IsNullOrEmpty(ActiveTeam)
                   && ValidateProgram(name)
                   && FindProgram(name).GetTeams().Any(t => t.Id == teamid && t.Name == ActiveTeam);
        }

        public bool ValidateOption(string option)
        {
            bool enabled;
            return !string.IsNullOrEmpty(ActiveTeam)
                   && options.TryGetValue(option, out enabled)
                   && enabled
                   && IsForThisMachine();
        }

        /// <summary>
        /// A program the licence does not name has expired at DateTime.MinValue.
        /// </summary>
        public DateTime GetExpiry(string name)
        {
            var program = FindProgram(name);
            return program != null ? program.Expiry : DateTime.MinValue;
        }

        /// <summary>
        /// A program the licence does not name is Invalid, and so is a valid one when the licence is for another machine.
        /// </summary>
        public LicenseStatus GetStatus(string name)
        {
            var program = FindProgram(name);
            if (program == null)
            {
                return LicenseStatus.Invalid;
            }
            var status = program.Status;
            if (status == LicenseStatus.Validated && !IsForThisMachine())
            {
                return LicenseStatus.Invalid;
            }
            return status;
        }

        public LicenseAccess GetAppIdAccess(string name, uint teamid, uint appid)
        {
            var team = FindTeam(name, teamid);
            return team != null ? team.GetAppIdAccess(appid) : LicenseAccess.Blocked;
        }

        public LicenseAccess GetAppIdAccess(string name, uint teamid, string appname)
        {
            var team = FindTeam(name, teamid);
            return team != null ? team.GetAppIdAccess(appname) : LicenseAccess.Blocked;
        }

        /// <summary>
        /// The licence file is encrypted and its cipher is not here: no licence file is written.
        /// </summary>
        public void WriteLicenceFile()
        {
            throw new NotSupportedException(string.Format("{0} cannot be written: the licence file is encrypted and its cipher is not available.", LicenceFile));
        }

        private Program FindProgram(string name)
        {
            return programs.FirstOrDefault(p => p.ProgramName == name);
        }

        /// <summary>
        /// The team of a program that the licence validates.
        /// </summary>
        private Team FindTeam(string name, uint teamid)
        {
            return ValidateProgram(name) ? FindProgram(name).GetTeams().FirstOrDefault(t => t.Id == teamid) : null;
        }

        /// <summary>
        /// Hardware.GetId reads WMI, which throws where there is none (any system but Windows):
        /// such a machine has no id, and no licence is for it.
        /// </summary>
        private bool IsForThisMachine()
        {
            string machineId;
            try
            {
                machineId = new Hardware().GetId();
            }
            catch (Exception)
            {
                return false;
            }
            return !string.IsNullOrEmpty(HardwareId) && HardwareId == machineId;
        }
    }
}
