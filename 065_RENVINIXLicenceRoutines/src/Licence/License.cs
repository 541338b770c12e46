using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using RENVINIX.LicenceRoutines.Enumerators;

namespace RENVINIX.LicenceRoutines.Licence
{
    /// <summary>
    /// The licence of one machine: the programs it names, with their teams, consortiums and apps,
    /// and the options it enables. The file is XML:
    /// &lt;Licence HardwareId=".."&gt;&lt;Program Name UniqueId Enabled Type Expiry DaysRemaining&gt;
    /// &lt;Team Name Id&gt;&lt;App Name Id Access/&gt;&lt;/Team&gt;&lt;Consortium Name Id&gt;&lt;Member Name Id/&gt;&lt;/Consortium&gt;
    /// &lt;/Program&gt;&lt;Option Name Enabled/&gt;&lt;/Licence&gt;.
    /// A licence whose HardwareId is not this machine's id (Hardware.GetId) is refused.
    /// </summary>
    internal class License : ILicense
    {
        /// <summary>
        /// The settings key under HKCU\SOFTWARE that holds the Licencing values.
        /// </summary>
        public const string RegistryLocation = "DorroTor Electronic Systems";

        /// <summary>
        /// App ids as App.AppId gives them, at the index the file holds.
        /// </summary>
        private static readonly uint[] AppIds = { 1u, 2u, 4u, 32768u };

        private readonly List<Program> programs = new List<Program>();
        private readonly Dictionary<string, bool> options = new Dictionary<string, bool>();

        /// <summary>
        /// An empty licence, into which licence files are merged.
        /// </summary>
        public License()
        {
        }

        /// <summary>
        /// Reads a licence file. A missing file throws FileNotFoundException; a file that is not a
        /// licence, or a licence for another machine, throws InvalidDataException.
        /// </summary>
        public License(string file)
        {
            XElement root;
            try
            {
                root = XDocument.Load(file).Root;
            }
            catch (XmlException ex)
            {
                throw new InvalidDataException(string.Format("{0} is not a readable licence file: {1}", file, ex.Message), ex);
            }
            if (root.Name != "Licence")
            {
                throw new InvalidDataException(string.Format("{0} holds no licence.", file));
            }
            HardwareId = (string)root.Attribute("HardwareId");
            if (!IsForThisMachine())
            {
                throw new InvalidDataException(string.Format("{0} is a licence for another machine.", file));
            }

            foreach (var p in root.Elements("Program"))
            {
                AddProgram((string)p.Attribute("Name"));
                var program = GetCurrentProgram();
                program.UniqueId = (string)p.Attribute("UniqueId");
                program.Enabled = (bool)p.Attribute("Enabled");
                program.Type = (LicenceTypes)Enum.Parse(typeof(LicenceTypes), (string)p.Attribute("Type"));
                program.Expiry = (DateTime?)p.Attribute("Expiry") ?? DateTime.MinValue;
                foreach (var t in p.Elements("Team"))
                {
                    program.AddTeam((string)t.Attribute("Name"));
                    var team = program.GetCurrentTeam();
                    team.Id = (uint)t.Attribute("Id");
                    foreach (var a in t.Elements("App"))
                    {
                        team.AddApp((string)a.Attribute("Name"));
                        team.GetCurrentApp().AppId = (uint)a.Attribute("Id");
                        team.GetCurrentApp().SetAccess((string)a.Attribute("Access"));
                    }
                }
                foreach (var c in p.Elements("Consortium"))
                {
                    program.AddConsortium((string)c.Attribute("Name"), (uint)c.Attribute("Id"));
                    foreach (var m in c.Elements("Member"))
                    {
                        program.GetCurrentConsortium().AddMember((string)m.Attribute("Name"), (uint)m.Attribute("Id"));
                    }
                }
            }
            foreach (var o in root.Elements("Option"))
            {
                options[(string)o.Attribute("Name")] = (bool)o.Attribute("Enabled");
            }
        }

        /// <summary>
        /// The licence file that WriteLicenceFile writes: Licence.lic in the user's application data, under RegistryLocation.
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
        /// Writes the licence to LicenceFile, stamped with this machine's id and each program's days remaining.
        /// </summary>
        public void WriteLicenceFile()
        {
            HardwareId = new Hardware().GetId();
            var document = new XDocument(
                new XElement("Licence",
                    new XAttribute("HardwareId", HardwareId),
                    programs.Select(p => new XElement("Program",
                        new XAttribute("Name", p.ProgramName),
                        new XAttribute("UniqueId", p.UniqueId ?? string.Empty),
                        new XAttribute("Enabled", p.Enabled),
                        new XAttribute("Type", p.Type),
                        new XAttribute("Expiry", p.Expiry),
                        new XAttribute("DaysRemaining", p.Type == LicenceTypes.Unlimited ? 0 : Math.Max(0, (p.Expiry.Date - DateTime.Today).Days)),
                        p.GetTeams().Select(t => new XElement("Team",
                            new XAttribute("Name", t.Name),
                            new XAttribute("Id", t.Id),
                            t.GetApps().Select(a => new XElement("App",
                                new XAttribute("Name", a.Name),
                                new XAttribute("Id", Array.IndexOf(AppIds, a.AppId)),
                                new XAttribute("Access", a.Access == LicenseAccess.Always ? "True" : a.Access == LicenseAccess.Blocked ? "Blocked" : "False"))))),
                        p.GetConsortiums().Select(c => new XElement("Consortium",
                            new XAttribute("Name", c.Name),
                            new XAttribute("Id", c.Id),
                            c.GetMembers().Select(m => new XElement("Member",
                                new XAttribute("Name", m.Name),
                                new XAttribute("Id", m.Id))))))),
                    options.Select(o => new XElement("Option",
                        new XAttribute("Name", o.Key),
                        new XAttribute("Enabled", o.Value)))));
            Directory.CreateDirectory(Path.GetDirectoryName(LicenceFile));
            document.Save(LicenceFile);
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
