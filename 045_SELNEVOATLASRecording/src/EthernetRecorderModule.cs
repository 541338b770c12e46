using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// What the Ethernet recorders share: the cars they know (each a system type and its units),
    /// kept in the car definitions file, the car and unit picked to record from, the export
    /// folder, and the recording options that a unit offers. A unit tells which options it
    /// offers when it connects; no unit connects here, so none is offered and none can be
    /// switched on.
    /// </summary>
    public abstract class EthernetRecorderModule : RecorderModule
    {
        private readonly List<CarDef> carDefinitions;
        private readonly HashSet<string> offeredOptions = new HashSet<string>();
        private readonly HashSet<string> enabledOptions = new HashSet<string>();
        private int selectedCar = -1;
        private int selectedUnit = -1;

        protected EthernetRecorderModule(string recorderName)
            : base(recorderName)
        {
            carDefinitions = Load(Recorders.CarDefinitionsFile);
            if (carDefinitions.Count > 0)
            {
                selectedCar = 0;
            }
        }

        public string ExportLocation { get; private set; }

        public void AddCarDefinition(CarDef carDefinition)
        {
            carDefinitions.Add(carDefinition);
        }

        public void UpdateCarDefinition(int carIndex, CarDef carDefinition)
        {
            carDefinitions[carIndex] = carDefinition;
        }

        public void RemoveCarDefinition(int carIndex)
        {
            carDefinitions.RemoveAt(carIndex);
            if (selectedCar >= carDefinitions.Count)
            {
                selectedCar = carDefinitions.Count - 1;
            }
        }

        public IReadOnlyList<CarDef> GetCarDefinitions()
        {
            return carDefinitions.ToList();
        }

        /// <summary>
        /// Writes the cars to the car definitions file, one line a car:
        /// name|system type|unit type@address;unit type@address...
        /// </summary>
        public void SaveCarDefinitions()
        {
            string file = Recorders.CarDefinitionsFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, carDefinitions.Select(car =>
                string.Join("|", car.CarName, car.SystemType, string.Join(";", car.Units.Select(unit => unit.UnitType + "@" + unit.UnitIP)))));
        }

        /// <summary>
        /// The system types of the cars and units known.
        /// </summary>
        public IReadOnlyList<string> GetAvailableSystemTypes()
        {
            return carDefinitions.Select(car => car.SystemType)
                .Concat(carDefinitions.SelectMany(car => car.Units).Select(unit => unit.UnitType))
                .Where(type => !string.IsNullOrEmpty(type))
                .Distinct()
                .ToList();
        }

        public List<string> GetCarList()
        {
            return carDefinitions.Select(car => car.CarName).ToList();
        }

        /// <summary>
        /// Picks the car by its index in the car list; the unit is then not picked.
        /// </summary>
        public void SetCar(int carIndex)
        {
            selectedCar = carIndex;
            selectedUnit = -1;
        }

        /// <summary>
        /// The units of the picked car, each as "type (address)".
        /// </summary>
        public List<string> GetUnitList()
        {
            if (selectedCar < 0 || selectedCar >= carDefinitions.Count)
            {
                return new List<string>();
            }

            return carDefinitions[selectedCar].Units.Select(unit => $"{unit.UnitType} ({unit.UnitIP})").ToList();
        }

        /// <summary>
        /// Picks the unit by its index in the unit list; one past the last unit means all units.
        /// </summary>
        public void SetUnit(int unitIndex)
        {
            selectedUnit = unitIndex;
        }

        public IReadOnlyList<UnitDef> SelectedUnits
        {
            get
            {
                if (selectedCar < 0 || selectedCar >= carDefinitions.Count)
                {
                    return Array.Empty<UnitDef>();
                }

                IReadOnlyList<UnitDef> units = carDefinitions[selectedCar].Units;
                if (selectedUnit == units.Count)
                {
                    return units;
                }

                return selectedUnit >= 0 && selectedUnit < units.Count ? new[] { units[selectedUnit] } : Array.Empty<UnitDef>();
            }
        }

        /// <summary>
        /// True when the folder exists; recorded sessions are exported there.
        /// </summary>
        public bool SetExportLocation(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return false;
            }

            ExportLocation = folder;
            return true;
        }

        public bool GetDataVersionsAvailable() => offeredOptions.Contains("DataVersions");

        public bool GetEventsAvailable() => offeredOptions.Contains("Events");

        public bool GetExportConfigAsTextAvailable() => offeredOptions.Contains("ExportConfigAsText");

        public bool GetExportMFilesAvailable() => offeredOptions.Contains("ExportMFiles");

        public bool GetRowDataAvailable() => offeredOptions.Contains("RowData");

        public bool SetDataVersionsEnabled(bool value) => SetOption("DataVersions", value);

        public bool SetEventsEnabled(bool value) => SetOption("Events", value);

        public bool SetExportConfigAsTextEnabled(bool value) => SetOption("ExportConfigAsText", value);

        public bool SetExportMFilesEnabled(bool value) => SetOption("ExportMFiles", value);

        public bool SetRowDataEnabled(bool value) => SetOption("RowData", value);

        /// <summary>
        /// An option can be switched on only when a unit offers it; switching off always works.
        /// </summary>
        private bool SetOption(string option, bool value)
        {
            if (!value)
            {
                enabledOptions.Remove(option);
                return true;
            }

            if (!offeredOptions.Contains(option))
            {
                return false;
            }

            enabledOptions.Add(option);
            return true;
        }

        private static List<CarDef> Load(string file)
        {
            if (!File.Exists(file))
            {
                return new List<CarDef>();
            }

            return File.ReadAllLines(file)
                .Select(line => line.Split('|'))
                .Where(fields => fields.Length == 3)
                .Select(fields => new CarDef(fields[0], fields[1], fields[2].Split(';', StringSplitOptions.RemoveEmptyEntries)
                    .Select(unit => unit.Split('@'))
                    .Select(unit => new UnitDef(unit[0], unit.Length > 1 ? unit[1] : string.Empty))
                    .ToList()))
                .ToList();
        }
    }
}
