/*
 * Wraps an Ethernet offload recorder behind IEthernetRecorderAdapter. Availability queries, enable
 * switches, the export location and car-definition edits are forwarded straight to the recorder,
 * translating between the plugin's CarDefinition/UnitDefinition models and the recorder's
 * CarDef/UnitDef types. Car and unit selections arrive as names, and the adapter sends the
 * recorder each name's index in the lists it holds. Call order therefore matters: GetCarList must
 * run before SetCar can resolve a car name, and SetCar reloads the unit list that SetUnit then
 * resolves against.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using SELNEVO.ATLAS.Recording;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    [ExcludeFromCodeCoverage]
    internal sealed class EthernetOffloadRecorderAdapter : A9RecorderAdapterBase, IEthernetRecorderAdapter
    {
        /// <summary>
        /// Re-casts the base Recorder on every access; because it uses as, the result is null if
        /// that recorder is not an EthernetOffloadRecorder.
        /// </summary>
        private SELNEVO.ATLAS.Recording.EthernetOffloadRecorder ethernetOffloadRecorder => Recorder as SELNEVO.ATLAS.Recording.EthernetOffloadRecorder;
        /// <summary>
        /// Holds the names from the last GetCarList call. Until that call the list is empty, so
        /// SetCar would send index -1 for any name.
        /// </summary>
        private List<string> carList;
        /// <summary>
        /// Holds the recorder's unit names, plus a trailing All Units entry when there are two or
        /// more units; SetUnit resolves names by position in this list.
        /// </summary>
        private List<string> unitList = [];

        public EthernetOffloadRecorderAdapter(SELNEVO.ATLAS.Recording.EthernetOffloadRecorder recorder) : base(recorder)
        {
            carList = [];
            // Loads units at construction so GetUnitList reflects the recorder before any SetCar
            // call.
            RefreshUnitList();
        }

        /// <summary>
        /// These properties and the matching Get methods below query the recorder on every read;
        /// nothing is cached here.
        /// </summary>
        public bool DataVersionsAvailable => ethernetOffloadRecorder.GetDataVersionsAvailable();

        public bool EventsAvailable => ethernetOffloadRecorder.GetEventsAvailable();

        public bool ExportConfigAsTextAvailable => ethernetOffloadRecorder.GetExportConfigAsTextAvailable();

        public bool ExportMFilesAvailable => ethernetOffloadRecorder.GetExportMFilesAvailable();

        public bool RowDataAvailable => ethernetOffloadRecorder.GetRowDataAvailable();

        public void AddCarDefinition(CarDefinition carDefn)
        {
            // UnitDef takes the system type first and the IP address second.
            var updatedUnitDefinitions = carDefn.Units
                .Select(unitDefinition => new UnitDef(unitDefinition.SystemType, unitDefinition.IpAddress))
                .ToList();
            var recCarDefn = new CarDef(carDefn.CarName, carDefn.SystemType, updatedUnitDefinitions);
            ethernetOffloadRecorder.AddCarDefinition(recCarDefn);
        }

        public IReadOnlyList<string> GetAvailableSystemTypes()
        {
            return ethernetOffloadRecorder.GetAvailableSystemTypes();
        }

        public IReadOnlyList<CarDefinition> GetCarDefinitions()
        {
            // Builds new plugin model objects, mapping UnitIP to IpAddress and UnitType to
            // SystemType, so editing the returned definitions has no effect until they are passed
            // back through UpdateCarDefinition.
            return ethernetOffloadRecorder.GetCarDefinitions()
                .Select(carDefinition => new
                    {
                        carDefinition,
                        unitsForCar = carDefinition.Units
                            .Select(unitDefinition => new UnitDefinition()
                            {
                                IpAddress = unitDefinition.UnitIP,
                                SystemType = unitDefinition.UnitType,
                            }).ToList()
                    })
                .Select(a => new CarDefinition() { CarName = a.carDefinition.CarName, SystemType = a.carDefinition.SystemType, Units = a.unitsForCar }).ToList();
        }

        public IReadOnlyList<string> GetCarList()
        {
            // Replaces the cached list so that later SetCar calls resolve names against these
            // results.
            carList = ethernetOffloadRecorder.GetCarList();
            return carList.AsReadOnly();
        }

        public bool GetDataVersionsAvailable()
        {
            return ethernetOffloadRecorder.GetDataVersionsAvailable();
        }

        public bool GetEventsAvailable()
        {
            return ethernetOffloadRecorder.GetEventsAvailable();
        }

        public bool GetExportConfigAsTextAvailable()
        {
            return ethernetOffloadRecorder.GetExportConfigAsTextAvailable();
        }

        public bool GetExportMFilesAvailable()
        {
            return ethernetOffloadRecorder.GetExportMFilesAvailable();
        }

        public bool GetRowDataAvailable()
        {
            return ethernetOffloadRecorder.GetRowDataAvailable();
        }

        public IReadOnlyList<string> GetUnitList()
        {
            // Wraps the current list instance, and RefreshUnitList swaps in a new one, so a
            // wrapper obtained earlier keeps showing the old units.
            return unitList.AsReadOnly();
        }

        public void RemoveCarDefinition(int carIndex)
        {
            ethernetOffloadRecorder.RemoveCarDefinition(carIndex);
        }

        public void SaveCarDefinitions()
        {
            ethernetOffloadRecorder.SaveCarDefinitions();
        }

        public void SetCar(string car)
        {
            // Units depend on the chosen car, so they are reloaded right after the switch; a name
            // not in carList is sent as -1.
            ethernetOffloadRecorder.SetCar(carList.IndexOf(car));
            RefreshUnitList();
        }

        public override bool SetExportFolder(string exportFolder) => ethernetOffloadRecorder.SetExportLocation(exportFolder);

        public bool SetDataVersionsEnabled(bool value)
        {
            return ethernetOffloadRecorder.SetDataVersionsEnabled(value);
        }

        public bool SetEventsEnabled(bool value)
        {
            return ethernetOffloadRecorder.SetEventsEnabled(value);
        }

        public bool SetExportConfigAsTextEnabled(bool value)
        {
            return ethernetOffloadRecorder.SetExportConfigAsTextEnabled(value);
        }

        public bool SetExportMFilesEnabled(bool value)
        {
            return ethernetOffloadRecorder.SetExportMFilesEnabled(value);
        }

        public bool SetRowDataEnabled(bool value)
        {
            return ethernetOffloadRecorder.SetRowDataEnabled(value);
        }

        public void SetUnit(string unit)
        {
            // A name not in unitList is sent as index -1.
            ethernetOffloadRecorder.SetUnit(unitList.IndexOf(unit));
        }

        public void UpdateCarDefinition(int carIndex, CarDefinition carDefn)
        {
            var updatedUnitDefinitions = carDefn.Units
                .Select(unitDefinition => new UnitDef(unitDefinition.SystemType, unitDefinition.IpAddress))
                .ToList();
            var recCarDefn = new CarDef(carDefn.CarName, carDefn.SystemType, updatedUnitDefinitions);
            ethernetOffloadRecorder.UpdateCarDefinition(carIndex, recCarDefn);
        }

        private void RefreshUnitList()
        {
            unitList = ethernetOffloadRecorder.GetUnitList();

            // For example, units A and B become [A, B, All Units], so choosing All Units sends
            // index 2. A single unit gets no extra entry.
            if (unitList.Count > 1)
            {
                // Add All Units option
                unitList.Add("All Units");
            }
        }
    }
}
