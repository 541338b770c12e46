/*
 * Adapts the library's multi-session Ethernet offload recorder to the plugin's
 * IEthernetRecorderAdapter. Most members pass straight through to the wrapped recorder. Car and
 * unit selection take names, which are turned into indices through cached lists. Car and unit
 * definitions are mapped between the plugin's models and the library's CarDef and UnitDef in both
 * directions. GetSessionsToOffload rebuilds the Sessions list from the recorder and announces it
 * on the signal bus, and choosing a car or a unit empties that list.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Recorders.EthernetTelemetry;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using SELNEVO.ATLAS.Recording;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    [ExcludeFromCodeCoverage]
    internal sealed class EthernetMultiSessionOffloadRecorderAdapter : A9RecorderAdapterBase, IEthernetRecorderAdapter
    {
        #region Fields

        private readonly ISignalBus signalBus;
        /// <summary>
        /// Only GetCarList refills this list, so SetCar resolves names against whatever list was
        /// last fetched; before the first fetch the list is empty.
        /// </summary>
        private List<string> carList;
        /// <summary>
        /// Holds the recorder's unit names, plus a trailing "All Units" entry when there is more
        /// than one unit; SetUnit relies on positions in this list.
        /// </summary>
        private List<string> unitList = new List<string>();

        #endregion Fields

        #region Constructors

        public EthernetMultiSessionOffloadRecorderAdapter(SELNEVO.ATLAS.Recording.EthernetMultiSessionOffloadRecorder recorder, ISignalBus signalBus) : base(recorder)
        {
            this.signalBus = signalBus;
            carList = new List<string>();
            // The unit list is loaded at construction, so GetUnitList works before any car is set.
            RefreshUnitList();
            Sessions = new List<OffloadSession>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Cast with as, so this is null if the base class holds a recorder of another type; every
        /// member below dereferences it.
        /// </summary>
        private SELNEVO.ATLAS.Recording.EthernetMultiSessionOffloadRecorder msoRecorder => Recorder as SELNEVO.ATLAS.Recording.EthernetMultiSessionOffloadRecorder;

        /// <summary>
        /// GetSessionsToOffload replaces this list wholesale, and SetCar and SetUnit empty it; the
        /// view model reads it directly.
        /// </summary>
        public IList<OffloadSession> Sessions { get; private set; }

        /// <inheritdoc/>
        public bool DataVersionsAvailable => msoRecorder.GetDataVersionsAvailable();

        /// <inheritdoc/>
        public bool EventsAvailable => msoRecorder.GetEventsAvailable();

        /// <inheritdoc/>
        public bool ExportConfigAsTextAvailable => msoRecorder.GetExportConfigAsTextAvailable();

        /// <inheritdoc/>
        public bool ExportMFilesAvailable => msoRecorder.GetExportMFilesAvailable();

        /// <inheritdoc/>
        public bool RowDataAvailable => msoRecorder.GetRowDataAvailable();

        #endregion Properties

        #region Methods

        /// <inheritdoc/>
        public void AddCarDefinition(CarDefinition carDefn)
        {
            // The library UnitDef takes the system type first and the IP address second.
            List<SELNEVO.ATLAS.Recording.UnitDef> units = carDefn.Units.Select(unitDefinition => new SELNEVO.ATLAS.Recording.UnitDef(unitDefinition.SystemType, unitDefinition.IpAddress)).ToList();
            var def = new SELNEVO.ATLAS.Recording.CarDef(carDefn.CarName, carDefn.SystemType, units);
            msoRecorder.AddCarDefinition(def);
        }

        /// <inheritdoc/>
        public IReadOnlyList<string> GetAvailableSystemTypes()
        {
            return msoRecorder.GetAvailableSystemTypes();
        }

        /// <inheritdoc/>
        public IReadOnlyList<CarDefinition> GetCarDefinitions()
        {
            // Reverses the mapping in AddCarDefinition: UnitIP becomes IpAddress and UnitType
            // becomes SystemType, giving one new CarDefinition per library car.
            return msoRecorder.GetCarDefinitions().Select(carDefinition => new { carDefinition, unitsForCar = carDefinition.Units.Select(unitDefinition =>
                new UnitDefinition { IpAddress = unitDefinition.UnitIP, SystemType = unitDefinition.UnitType }).ToList() })
                .Select(a => new CarDefinition { CarName = a.carDefinition.CarName, SystemType = a.carDefinition.SystemType, Units = a.unitsForCar })
                .ToList();
        }

        /// <inheritdoc/>
        public IReadOnlyList<string> GetCarList()
        {
            // Cached so that SetCar can map a car name back to its index.
            carList = msoRecorder.GetCarList();
            return carList.AsReadOnly();
        }

        /// <inheritdoc/>
        public bool GetDataVersionsAvailable()
        {
            return msoRecorder.GetDataVersionsAvailable();
        }

        /// <inheritdoc/>
        public bool GetEventsAvailable()
        {
            return msoRecorder.GetEventsAvailable();
        }

        /// <inheritdoc/>
        public bool GetExportConfigAsTextAvailable()
        {
            return msoRecorder.GetExportConfigAsTextAvailable();
        }

        /// <inheritdoc/>
        public bool GetExportMFilesAvailable()
        {
            return msoRecorder.GetExportMFilesAvailable();
        }

        /// <inheritdoc/>
        public bool GetRowDataAvailable()
        {
            return msoRecorder.GetRowDataAvailable();
        }

        /// <inheritdoc/>
        public IReadOnlyList<string> GetUnitList()
        {
            // Returns the cached list, including any "All Units" entry, rather than querying the
            // recorder again.
            return unitList.AsReadOnly();
        }

        /// <inheritdoc/>
        public void RemoveCarDefinition(int carIndex)
        {
            msoRecorder.RemoveCarDefinition(carIndex);
        }

        /// <inheritdoc/>
        public void SaveCarDefinitions()
        {
            msoRecorder.SaveCarDefinitions();
        }

        /// <inheritdoc/>
        public void SetCar(string car)
        {
            // IndexOf gives -1 for a name that is not in the last fetched car list, and that -1 is
            // passed on unchanged.
            msoRecorder.SetCar(carList.IndexOf(car));
            // A different car has different units, and any listed sessions belong to the old car,
            // so both are reset.
            RefreshUnitList();
            Sessions.Clear();
        }

        /// <inheritdoc/>
        public override bool SetExportFolder(string exportFolder)
        {
            return msoRecorder.SetExportLocation(exportFolder);
        }

        /// <inheritdoc/>
        public bool SetDataVersionsEnabled(bool value)
        {
            return msoRecorder.SetDataVersionsEnabled(value);
        }

        /// <inheritdoc/>
        public bool SetEventsEnabled(bool value)
        {
            return msoRecorder.SetEventsEnabled(value);
        }

        /// <inheritdoc/>
        public bool SetExportConfigAsTextEnabled(bool value)
        {
            return msoRecorder.SetExportConfigAsTextEnabled(value);
        }

        /// <inheritdoc/>
        public bool SetExportMFilesEnabled(bool value)
        {
            return msoRecorder.SetExportMFilesEnabled(value);
        }

        /// <inheritdoc/>
        public bool SetRowDataEnabled(bool value)
        {
            return msoRecorder.SetRowDataEnabled(value);
        }

        /// <inheritdoc/>
        public void SetUnit(string unit)
        {
            // With units A and B the list is A, B, All Units, so choosing "All Units" passes index
            // 2, one past the last real unit.
            msoRecorder.SetUnit(unitList.IndexOf(unit));
            // Auto record is switched off whenever the unit changes; SetCar does not do this.
            msoRecorder.SetAutoRecordEnabled(false);
            Sessions.Clear();
        }

        /// <inheritdoc/>
        public void UpdateCarDefinition(int carIndex, CarDefinition carDefn)
        {
            List<SELNEVO.ATLAS.Recording.UnitDef> units = carDefn.Units.Select(unitDefinition => new SELNEVO.ATLAS.Recording.UnitDef(unitDefinition.SystemType, unitDefinition.IpAddress)).ToList();
            var def = new SELNEVO.ATLAS.Recording.CarDef(carDefn.CarName, carDefn.SystemType, units);
            msoRecorder.UpdateCarDefinition(carIndex, def);
        }

        /// <inheritdoc/>
        public int GetProgressInfo(string units, string type, ushort sessionId)
        {
            // The library call takes type before units, so the two strings are swapped here.
            return msoRecorder.GetProgressInfo(type, units, sessionId);
        }

        /// <inheritdoc/>
        public void GetSessionsToOffload(string recorderName)
        {
            // Flattens each unit's sessions into one list; every entry starts visible and not
            // uploading, and carries the recorder's offloaded flag.
            var offloadSessions = msoRecorder.GetSessionsToOffload().SelectMany(unitSession => unitSession.Sessions,
                (unitSession, session) => new OffloadSession(signalBus) { Laps = session.Laps, Length = session.Length, StartDateTime = session.StartDateTime, EndDateTime = session.EndDateTime,
                    Type = session.RunTypeNumber, Units = session.MachineIp, ConfigId = session.ConfigId, SessionId = session.SessionId, ShowSession = true, NoUploadInProgress = true, IsOffloaded = session.IsOffloaded })
                    .OrderByDescending(s => DateTime.TryParseExact(s.StartDateTime, "dd/MM/yy, HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt) ? dt : DateTime.MinValue)
                    .ToList();
            // A new list object replaces the old one, so anything holding the previous reference
            // keeps the stale list.
            Sessions = offloadSessions;

            // The recorder name lets subscribers ignore updates meant for another recorder.
            signalBus.Send(new SessionsToOffloadUpdated(recorderName));
        }

        /// <summary>
        /// Passes a selection change straight to the recorder, keyed by type, unit and session id.
        /// </summary>
        public void UpdateOffloadSessionSelectedState(string type, string unit, ushort sessionId, bool isSelected)
        {
            msoRecorder.UpdateOffloadSessionSelectedState(type, unit, sessionId, isSelected);
        }
        
        /// <summary>
        /// Re-reads the units from the recorder and adds the "All Units" choice only when there are
        /// at least two real units; zero or one unit gets no extra entry.
        /// </summary>
        private void RefreshUnitList()
        {
            unitList = msoRecorder.GetUnitList();
            if (unitList.Count > 1)
            {
                unitList.Add("All Units");
            }
        }

        #endregion Methods
    }
}
