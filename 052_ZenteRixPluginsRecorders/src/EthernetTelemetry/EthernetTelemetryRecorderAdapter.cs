/*
 * Adapts the native SELNEVO.ATLAS.Recording Ethernet telemetry recorder to the plugin's
 * IEthernetRecorderAdapter, passing availability flags, toggles and car definition edits through
 * to it. It converts between the plugin's CarDefinition and UnitDefinition models and the
 * library's CarDef and UnitDef types. Cars and units are selected by name but sent to the library
 * by position, so the adapter keeps the car list from the last GetCarList call and a unit list
 * refreshed on construction and on each SetCar.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using SELNEVO.ATLAS.Recording;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry;

[ExcludeFromCodeCoverage]
internal sealed class EthernetTelemetryRecorderAdapter : A9RecorderAdapterBase, IEthernetRecorderAdapter
{
    /// <summary>
    /// Holds the names from the most recent GetCarList call; SetCar resolves names against it, so
    /// it is empty until GetCarList runs.
    /// </summary>
    private List<string> carList;
    /// <summary>
    /// Recasts the base Recorder on every access.
    /// </summary>
    private SELNEVO.ATLAS.Recording.EthernetTelemetryRecorder ethernetTelemetryRecorder => Recorder as SELNEVO.ATLAS.Recording.EthernetTelemetryRecorder;

    private List<string> unitList = [];

    public EthernetTelemetryRecorderAdapter(SELNEVO.ATLAS.Recording.EthernetTelemetryRecorder recorder) : base(recorder)
    {
        carList = [];
        RefreshUnitList();
    }

    public bool DataVersionsAvailable =>
        ethernetTelemetryRecorder.GetDataVersionsAvailable();

    /// <summary>
    /// This reads GetEventsAvailable, as the method below does.
    /// </summary>
    public bool EventsAvailable => ethernetTelemetryRecorder.GetEventsAvailable();

    public bool ExportConfigAsTextAvailable => ethernetTelemetryRecorder.GetExportConfigAsTextAvailable();

    public bool ExportMFilesAvailable => ethernetTelemetryRecorder.GetExportMFilesAvailable();

    public bool RowDataAvailable =>
        ethernetTelemetryRecorder.GetRowDataAvailable();

    /// <summary>
    /// Builds each UnitDef positionally from the unit's system type and IP address, then wraps them
    /// with the car name and system type into a CarDef for the library.
    /// </summary>
    public void AddCarDefinition(CarDefinition carDefn)
    {
        var unitDefinitions =
            carDefn.Units.Select(unitDefinition => new UnitDef(unitDefinition.SystemType, unitDefinition.IpAddress))
                .ToList();
        var ocsCarDefinition = new CarDef(carDefn.CarName, carDefn.SystemType, unitDefinitions);
        ethernetTelemetryRecorder.AddCarDefinition(ocsCarDefinition);
    }

    public IReadOnlyList<string> GetAvailableSystemTypes()
    {
        return ethernetTelemetryRecorder.GetAvailableSystemTypes();
    }

    /// <summary>
    /// Converts the reverse way: UnitIP becomes IpAddress and UnitType becomes SystemType for each
    /// unit, and car name and system type are copied across.
    /// </summary>
    public IReadOnlyList<CarDefinition> GetCarDefinitions()
    {
        return ethernetTelemetryRecorder.GetCarDefinitions()
            .Select(carDefinition => new
            {
                carDefinition, unitsForCar = carDefinition.Units
                    .Select(unitDefinition => new UnitDefinition
                        { IpAddress = unitDefinition.UnitIP, SystemType = unitDefinition.UnitType })
                    .ToList()
            }).Select(a => new CarDefinition
            {
                CarName = a.carDefinition.CarName, SystemType = a.carDefinition.SystemType,
                Units = a.unitsForCar
            }).ToList();
    }

    public IReadOnlyList<string> GetCarList()
    {
        // Replaces the stored car list so later SetCar calls resolve names against these
        // positions.
        carList = ethernetTelemetryRecorder.GetCarList();
        return carList.AsReadOnly();
    }

    public bool GetDataVersionsAvailable()
    {
        return ethernetTelemetryRecorder.GetDataVersionsAvailable();
    }

    public bool GetEventsAvailable()
    {
        return ethernetTelemetryRecorder.GetEventsAvailable();
    }

    public bool GetExportConfigAsTextAvailable()
    {
        return ethernetTelemetryRecorder.GetExportConfigAsTextAvailable();
    }

    public bool GetExportMFilesAvailable() =>
        ethernetTelemetryRecorder.GetExportMFilesAvailable();

    public bool GetRowDataAvailable() =>
        ethernetTelemetryRecorder.GetRowDataAvailable();

    public IReadOnlyList<string> GetUnitList()
    {
        return unitList.AsReadOnly();
    }

    public void RemoveCarDefinition(int carIndex)
    {
        ethernetTelemetryRecorder.RemoveCarDefinition(carIndex);
    }

    public void SaveCarDefinitions()
    {
        ethernetTelemetryRecorder.SaveCarDefinitions();
    }

    /// <summary>
    /// The name becomes its position in the stored car list, so a name not found there sends index
    /// -1. Units are reloaded afterwards because they depend on the chosen car.
    /// </summary>
    public void SetCar(string car)
    {
        ethernetTelemetryRecorder.SetCar(carList.IndexOf(car));
        RefreshUnitList();
    }

    public override bool SetExportFolder(string exportFolder) =>
        ethernetTelemetryRecorder.SetExportLocation(exportFolder);

    public bool SetDataVersionsEnabled(bool value) =>
        ethernetTelemetryRecorder.SetDataVersionsEnabled(value);

    public bool SetEventsEnabled(bool value) =>
        ethernetTelemetryRecorder.SetEventsEnabled(value);

    public bool SetExportConfigAsTextEnabled(bool value) =>
        ethernetTelemetryRecorder.SetExportConfigAsTextEnabled(value);

    public bool SetExportMFilesEnabled(bool value) =>
        ethernetTelemetryRecorder.SetExportMFilesEnabled(value);

    public bool SetRowDataEnabled(bool value) =>
        ethernetTelemetryRecorder.SetRowDataEnabled(value);

    public void SetUnit(string unit)
    {
        // Positions come from the stored unit list, so "All Units", when present, sends an index
        // equal to the number of real units: with units ["A","B"] it sends 2.
        ethernetTelemetryRecorder.SetUnit(unitList.IndexOf(unit));
    }

    /// <summary>
    /// Same conversion as AddCarDefinition, then replaces the definition at carIndex.
    /// </summary>
    public void UpdateCarDefinition(int carIndex, CarDefinition carDefn)
    {
        var unitDefinitions =
            carDefn.Units.Select(unitDefinition => new UnitDef(unitDefinition.SystemType, unitDefinition.IpAddress))
                .ToList();
        var carDefinition = new CarDef(carDefn.CarName, carDefn.SystemType, unitDefinitions);
        ethernetTelemetryRecorder.UpdateCarDefinition(carIndex, carDefinition);
    }

    /// <summary>
    /// Adds the synthetic "All Units" entry only when the library reports more than one unit:
    /// ["A","B"] becomes ["A","B","All Units"], while ["A"] stays as is.
    /// </summary>
    private void RefreshUnitList()
    {
        unitList = ethernetTelemetryRecorder.GetUnitList();
        if (unitList.Count > 1)
        {
            unitList.Add("All Units");
        }
    }
}
