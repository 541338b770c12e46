/*
 * Converts the host program's sessions, sets, displays, parameters, laps, events, recorders,
 * diagnostics and property descriptors into the automation API's transfer models and enums, and
 * maps a few enums and colours back the other way. Each conversion is a static extension method
 * named ToDto, overloaded by source type, so callers write source.ToDto() and get a freshly built
 * model. Many conversions start from a default model and fill it only when the source is non-null,
 * so a null source yields an empty model; a few return a shared Empty value instead. Larger
 * conversions call smaller ones: a composite session uses ToDtoCompareMode and the private summary
 * helper, a display reads its container's panner state, and update-loop statistics convert each
 * updateable in order. SessionId values built here carry three parts (set, composite session,
 * session), and which parts are empty tells what level the id names, which the IsValid checks read
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Events;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Core;
using ZenteRix.Api.Model;
using Models = ZenteRix.Automation.Api.Models;
using Enums = ZenteRix.Automation.Api.Enums;
using DataStatusType = ZenteRix.Automation.Api.Enums.DataStatusType;
using PanningState = ZenteRix.Api.Data.Panning.PanningState;

namespace ZenteRix.Automation.Server
{
    /// <summary>
    /// Holds no fields; every method builds its result only from its arguments and the objects they
    /// reach.
    /// </summary>
    public static class ModelExtensions
    {
        #region SessionId extensions

        /// <summary>
        /// True for an id naming a composite session: set and composite parts filled and session
        /// part empty, the shape the composite-session and SessionRemoved conversions build.
        /// </summary>
        public static bool IsValidCompositeSession(this SessionId sessionId)
        {
            return !sessionId.Set.IsEmpty && !sessionId.CompositeSession.IsEmpty && sessionId.Session.IsEmpty;
        }

        /// <summary>
        /// True for an id naming one session inside a composite session: all three parts filled, as
        /// the Session conversion builds them.
        /// </summary>
        public static bool IsValidSession(this SessionId sessionId)
        {
            return !sessionId.Set.IsEmpty && !sessionId.CompositeSession.IsEmpty && !sessionId.Session.IsEmpty;
        }

        /// <summary>
        /// True for an id naming a set alone. The three checks exclude each other. The composite
        /// part separates a set from the other two, and the session part separates the other two
        /// from each other. An id with an empty set part, or with a session but no composite part,
        /// passes none of them.
        /// </summary>
        public static bool IsValidSet(this SessionId sessionId)
        {
            return !sessionId.Set.IsEmpty && sessionId.CompositeSession.IsEmpty && sessionId.Session.IsEmpty;
        }

        #endregion
        

        #region Session Detail Extensions

        /// <summary>
        /// Turns one session-summary property into a name and text value plus the value's runtime
        /// type and assembly name, so a client can tell how the text was produced. For a null value
        /// only Name is set.
        /// </summary>
        public static Models.SessionDetail ToDto(this KeyValuePair<string, object> property)
        {
            Models.SessionDetail new_sessionDetail = new Models.SessionDetail
            {
                Name = property.Key
            };

            // Type comes from the runtime type of the value, so an int stored as object with value
            // 12 gives Value "12" and Type "System.Int32".
            if (property.Value != null)
            {
                new_sessionDetail.Value = property.Value.ToString();
                new_sessionDetail.Type = property.Value.GetType().FullName;
                new_sessionDetail.Assembly = property.Value.GetType().Assembly.GetName().Name;
            }

            return new_sessionDetail;
        }

        #endregion

        #region Display Extension

        /// <summary>
        /// A null view model yields a default Display with every field unset; otherwise identity,
        /// title and type come from the underlying display, and the state flags come from its
        /// container's primary composite session.
        /// </summary>
        public static Models.Display ToDto(this IDisplayViewModel displayViewModel)
        {
            Models.Display display = new Models.Display();

            if (displayViewModel != null)
            {
                display.Id = displayViewModel.Display.Guid;
                display.Name = displayViewModel.Title;
                display.Type = displayViewModel.Display.DisplayType;
                
                // figure out if the session is live, paused or overlaid
                ICompositeSessionContainerController containerController = displayViewModel.CompositeSessionContainerController;
                // The pattern test fails for a null container, a null primary or one of another
                // type, and then IsLive, IsPaused and IsOverlayMode keep their defaults.
                if (displayViewModel.CompositeSessionContainerController?.PrimaryCompositeSession is ICompositeSessionController compositeSessionController)
                {
                    display.IsLive = compositeSessionController.State == SessionState.RecordingLive;
                    // containerController is the same reference tested above, so it is non-null
                    // inside this block. IsPaused is true when the container's panner state is
                    // Panning.
                    display.IsPaused = containerController.PannerState() == PanningState.Panning;
                    // Overlay needs more than one composite session in the container as well as
                    // Overlaid mode on the primary, so a lone session in Overlaid mode reports
                    // false.
                    display.IsOverlayMode =
                        containerController.CompositeSessions.Count > 1 &&
                        compositeSessionController.CompositeSessionMode == CompositeSessionMode.Overlaid;
                }
                // The container's identifier is converted to Guid by an explicit cast.
                if (displayViewModel.CompositeSessionContainerController != null)
                    display.SetId = (Guid)displayViewModel.CompositeSessionContainerController.InstanceIdentifier;
                else
                    display.SetId = ObjectId.Empty; // empty layout has no view data container controller and it is fine.
                display.IsLockedToCurrentAssociation = displayViewModel.IsLockedToCurrentAssociation;
            }

            return display;
        }

        #endregion

        #region SessionLoaded Extensions

        /// <summary>
        /// Pairs the set and the composite session named by the event. Both inner conversions
        /// accept null and return empty models.
        /// </summary>
        public static Models.SessionLoaded ToDto(
            this CompositeSessionControllerEventArgs compositeSessionControllerEventArgs)
        {
            Models.SessionLoaded sessionLoaded = new Models.SessionLoaded();

            if (compositeSessionControllerEventArgs != null)
            {
                sessionLoaded.Set = compositeSessionControllerEventArgs.CompositeSessionContainerController.ToDto();
                sessionLoaded.Session = compositeSessionControllerEventArgs.CompositeSessionController.ToDto();
            }

            return sessionLoaded;
        }

        #endregion

        #region SessionRemoved Extensions

        /// <summary>
        /// The removed session is named at composite level: set and composite identifiers filled,
        /// session part empty, which is the shape IsValidCompositeSession accepts when both
        /// identifiers are non-empty.
        /// </summary>
        public static Models.SessionRemoved ToDto(
            this CompositeSessionRemovedEventArgs compositeSessionRemovedEventArgs)
        {
            Models.SessionRemoved sessionRemoved = new Models.SessionRemoved();

            if (compositeSessionRemovedEventArgs != null)
            {
                sessionRemoved.Id = new SessionId
                {
                    Set = (Guid)compositeSessionRemovedEventArgs.CompositeSessionContainerInstanceIdentifier,
                    CompositeSession = (Guid)compositeSessionRemovedEventArgs.CompositeSessionInstanceIdentifier,
                    Session = ObjectId.Empty
                };
            }

            return sessionRemoved;
        }

        #endregion

        #region NewSessionEvent Extensions

        public static Models.NewSessionEvent ToDto(
            this SessionEventDataArgs sessionEventDataArgs)
        {
            Models.NewSessionEvent sessionEvent = new Models.NewSessionEvent();

            if (sessionEventDataArgs != null)
            {
                // The Session part is not assigned here and keeps the default of SessionId, unlike
                // the other builders that set ObjectId.Empty.
                sessionEvent.SessionId = new SessionId 
                { 
                    CompositeSession = (Guid)sessionEventDataArgs.compositeSessionController.InstanceIdentifier, 
                    Set = (Guid)sessionEventDataArgs.compositeSessionController.CompositeSessionContainerInstanceIdentifier 
                };

                // The SessionEvent conversion returns an empty event when NewEventItem is null.
                sessionEvent.SessionEvent = sessionEventDataArgs.NewEventItem.ToDto();
            }

            return sessionEvent;
        }

        #endregion

        #region DisplayParameter Extensions

        /// <summary>
        /// Identity comes from the parameter set controller, and every display setting comes from
        /// its first parameter controller, so a set with no controllers yields a model carrying
        /// only the two identifiers.
        /// </summary>
        public static Models.DisplayParameter ToDto(this IParameterSetController parameterSetController)
        {
            Models.DisplayParameter displayParameter = new Models.DisplayParameter();

            if (parameterSetController != null)
            {
                displayParameter.InstanceIdentifier = parameterSetController.InstanceIdentifier;
                displayParameter.Identifier = parameterSetController.Identifier;

                IParameterController firstParameterController = parameterSetController.ParameterControllers.FirstOrDefault();

                if (firstParameterController != null)
                {
                    displayParameter.DataBitMask = firstParameterController.DataBitMask;
                    displayParameter.DataSource = firstParameterController.DataSource;
                    displayParameter.DataType = firstParameterController.DataType;
                    displayParameter.Description = firstParameterController.FullDescription;
                    displayParameter.DisplayMax = firstParameterController.DisplayMaximum;
                    displayParameter.DisplayMin = firstParameterController.DisplayMinimum;
                    displayParameter.ErrorBitMask = firstParameterController.ErrorBitMask;
                    displayParameter.Format = firstParameterController.FormatString;
                    displayParameter.Frequency = firstParameterController.FilterFrequency;
                    displayParameter.Interpolate = firstParameterController.InterpolateBetweenSamples;
                    displayParameter.Name = firstParameterController.Name;
                    displayParameter.Units = firstParameterController.Units;
                    displayParameter.WarningMax = firstParameterController.WarningMaximum;
                    displayParameter.WarningMin = firstParameterController.WarningMinimum;
                    // Automatic, Distribution and Display map by name; any other mode becomes the
                    // API enum's default value.
                    displayParameter.YScale = firstParameterController.YScaleMode.ToDto();
                    displayParameter.DistributionBottom = firstParameterController.DistributionMinimum;
                    displayParameter.DistributionTop = firstParameterController.DistributionMaximum;

                    // The frequency range is read from the underlying parameter and is left unset
                    // when no parameter is attached.
                    if (firstParameterController.Parameter != null)
                    {
                        displayParameter.MaximumFrequency = firstParameterController.Parameter.MaximumFrequency;
                        displayParameter.MinimumFrequency = firstParameterController.Parameter.MinimumFrequency;
                    }
                }
            }

            return displayParameter;
        }

        #endregion

        #region CompareMode Extensions

        /// <summary>
        /// Maps the three named compare modes by name; every other value, None included, returns
        /// None.
        /// </summary>
        public static Enums.CompareModeType ToDto(this SessionCompareMode mode)
        {
            switch (mode)
            {
                case SessionCompareMode.CompareLaps:
                    return Enums.CompareModeType.CompareLaps;
                case SessionCompareMode.LieUpLaps:
                    return Enums.CompareModeType.LieUpLaps;
                case SessionCompareMode.TimeBased:
                    return Enums.CompareModeType.TimeBased;
            }
            return Enums.CompareModeType.None;
        }

        /// <summary>
        /// Reverse of the mapping above, from the API enum back to the host's mode. The three named
        /// modes round-trip unchanged, and everything else becomes None.
        /// </summary>
        public static SessionCompareMode ToDto(this Enums.CompareModeType type)
        {
            switch (type)
            {
                case Enums.CompareModeType.CompareLaps:
                    return SessionCompareMode.CompareLaps;
                case Enums.CompareModeType.LieUpLaps:
                    return SessionCompareMode.LieUpLaps;
                case Enums.CompareModeType.TimeBased:
                    return SessionCompareMode.TimeBased;
            }
            return SessionCompareMode.None;
        }

        #endregion

        #region ParameterYScaleMode Extensions

        /// <summary>
        /// Three named modes map by name; any other value returns
        /// default(Enums.ParameterYScaleMode), the enum's zero value.
        /// </summary>
        public static Enums.ParameterYScaleMode ToDto(this ParameterYScaleMode yScaleMode)
        {
            switch (yScaleMode)
            {
                case ParameterYScaleMode.Automatic:
                    return Enums.ParameterYScaleMode.Automatic;
                case ParameterYScaleMode.Distribution:
                    return Enums.ParameterYScaleMode.Distribution;
                case ParameterYScaleMode.Display:
                    return Enums.ParameterYScaleMode.Display;
            }
            return default(Enums.ParameterYScaleMode);
        }

        #endregion

        #region Set Extensions

        /// <summary>
        /// Parameters and Sessions are counts of the container's collections, not the items
        /// themselves. A null container yields a default Set.
        /// </summary>
        public static Models.Set ToDto(this ICompositeSessionContainerController compositeSessionContainerController)
        {
            Models.Set set = new Models.Set();

            if (compositeSessionContainerController != null)
            {
                set.Id = (Guid)compositeSessionContainerController.InstanceIdentifier;
                set.Number = compositeSessionContainerController.SetNumber;
                set.Name = compositeSessionContainerController.Alias;
                set.DisplayName = compositeSessionContainerController.DisplayName;
                set.Parameters = compositeSessionContainerController.Parameters.Count;
                set.Sessions = compositeSessionContainerController.CompositeSessions.Count;
            }

            return set;
        }

        #endregion

        #region CompositeSession Extensions

        /// <summary>
        /// The id is composite-level, with the session part set to ObjectId.Empty. Version and path
        /// come from the first session controller only, so a composite with no sessions leaves
        /// those fields unset.
        /// </summary>
        public static Models.CompositeSession ToDto(this ICompositeSessionController compositeSessionController)
        {
            Models.CompositeSession session = new Models.CompositeSession();

            if (compositeSessionController != null)
            {
                session.Id = new SessionId
                {
                    Set = (Guid)compositeSessionController.CompositeSessionContainerInstanceIdentifier,
                    CompositeSession = (Guid)compositeSessionController.InstanceIdentifier,
                    Session = ObjectId.Empty
                };
                session.Name = compositeSessionController.Identifier;
                session.SessionsCount = compositeSessionController.SessionControllers.Count;

                session.EndTime = compositeSessionController.EndTime;
                session.StartTime = compositeSessionController.StartTime;

                session.IsPrimarySession = compositeSessionController.IsPrimary;
                // Many host states collapse into fewer API states, so this value cannot be mapped
                // back exactly.
                session.State = ToSessionState(compositeSessionController.State);
                // Builds the compare settings in a separate model; a lap-compare session is
                // resolved there by key.
                session.CompareMode = compositeSessionController.ToDtoCompareMode();

                ISessionController firstSessionController = compositeSessionController.SessionControllers.FirstOrDefault();

                if (firstSessionController != null)
                {
                    SetSessionSummaryProperties(firstSessionController, session);
                }
            }

            return session;
        }

        #endregion

        #region DataStatusType Extensions

        public static DataStatusType[] ToDto(this global::SELNEVO.Core.DataStatusType[] ocsDataStatusType)
        {
            // Each element is converted by value: the two enum types share their flag values.
            // Array.ConvertAll throws ArgumentNullException for a null array.
            return Array.ConvertAll<global::SELNEVO.Core.DataStatusType, DataStatusType>(ocsDataStatusType, value => (DataStatusType)value);
        }

        public static DataStatusType ToDto(this global::SELNEVO.Core.DataStatusType oscDataStatusType)
        {
            // Converted by value, as above.
            return (DataStatusType)oscDataStatusType;
        }

        #endregion

        #region ParameterValues Extensions

        /// <summary>
        /// DataStatus goes through the array overload above, converting each flag by value.
        /// Array.ConvertAll throws for a null status array.
        /// </summary>
        public static Models.ParameterValues ToDto(this global::SELNEVO.Core.ParameterValues parameterValues)
        {
            return new Models.ParameterValues
            {
                Data = parameterValues.Data,
                DataStatus = parameterValues.DataStatus.ToDto(),
                SampleCount = parameterValues.SampleCount,
                Time = parameterValues.Timestamp
            };
        }

        #endregion

        #region Session Extensions

        /// <summary>
        /// The only builder that fills all three id parts, so its ids pass IsValidSession when each
        /// part is non-empty. SessionKey is the text form of the controller's key.
        /// </summary>
        public static Models.Session ToDto(this ISessionController sessionController)
        {
            Models.Session session = new Models.Session();

            if (sessionController != null)
            {
                session.Id = new SessionId
                {
                    Set = (Guid)sessionController.CompositeSessionContainerInstanceIdentifier,
                    CompositeSession = (Guid)sessionController.CompositeSessionInstanceIdentifier,
                    Session = sessionController.InstanceIdentifier
                };
                session.SessionKey = sessionController.Key.ToString();
                session.Name = sessionController.Name;

                session.EndTime = sessionController.EndTime;
                session.StartTime = sessionController.StartTime;

                session.State = ToSessionState(sessionController.State);
                SetSessionSummaryProperties(sessionController, session);
            }

            return session;
        }
        #endregion

        #region Parameter Extensions

        /// <summary>
        /// Index comes from the caller and is set even when the parameter is null, so a null entry
        /// still yields a model carrying its position.
        /// </summary>
        public static Models.Parameter ToDto(this IParameter sessionParameter, int index)
        {
            Models.Parameter parameter = new Models.Parameter { Index = index };

            if (sessionParameter != null)
            {
                parameter.DataBitMask = sessionParameter.DataBitMask;
                parameter.DataSource = sessionParameter.DataSource;
                parameter.DataType = sessionParameter.DataType;
                parameter.Description = sessionParameter.Description;
                parameter.ErrorBitMask = sessionParameter.ErrorBitMask;
                parameter.Format = sessionParameter.FormatString;
                parameter.Identifier = sessionParameter.Identifier;
                parameter.InstanceIdentifier = sessionParameter.InstanceIdentifier;
                parameter.Name = sessionParameter.Name;
                parameter.Units = sessionParameter.Units;
                parameter.Maximum = sessionParameter.Maximum;
                parameter.Minimum = sessionParameter.Minimum;
                parameter.MaximumFrequency = sessionParameter.MaximumFrequency;
                parameter.MinimumFrequency = sessionParameter.MinimumFrequency;
            }

            return parameter;
        }


        #endregion

        #region Lap Extensions

        /// <summary>
        /// TriggerSource is cast by numeric value between the two enums. EndTime and LapTime are
        /// copied only when present, so a lap still running keeps the model's defaults for both.
        /// </summary>
        public static Models.Lap ToDto(this ILap iLap)
        {
            Models.Lap lap = new Models.Lap();

            if (iLap != null)
            {
                lap.LapId = iLap.LapId;
                lap.Name = iLap.Name;
                lap.Number = iLap.Number;
                lap.StartTime = iLap.StartTime;
                lap.TriggerSource = (Enums.TriggerSource)iLap.TriggerSource;

                if (iLap.EndTime.HasValue) lap.EndTime = iLap.EndTime.Value;
                if (iLap.LapTime.HasValue) lap.LapTime = iLap.LapTime.Value;
            }

            return lap;
        }

        #endregion

        #region TimeBase Extensions

        /// <summary>
        /// Id and cursor point always come from the arguments; start and end are filled only when a
        /// range is given.
        /// </summary>
        public static Models.TimeBase ToDto(this IDataRange dataRange, ObjectId id, long point)
        {
            Models.TimeBase timeBase = new Models.TimeBase { Id = id, CursorPoint = point };

            if (dataRange != null)
            {
                timeBase.EndTime = dataRange.End;
                timeBase.StartTime = dataRange.Start;
            }

            return timeBase;
        }

        #endregion
        
        #region SessionEvent Extensions

        /// <summary>
        /// Priority is cast by numeric value between the two enums; the other fields copy across
        /// directly.
        /// </summary>
        public static Models.SessionEvent ToDto(this SessionEventItem sessionEventItem)
        {
            Models.SessionEvent sessionEvent = new Models.SessionEvent();

            if (sessionEventItem != null)
            {
                sessionEvent.Description = sessionEventItem.DisplayText;
                sessionEvent.GroupName = sessionEventItem.DisplayGroup;
                sessionEvent.Priority = (Enums.EventPriority)sessionEventItem.Priority;
                sessionEvent.Time = sessionEventItem.TimeStamp;
                sessionEvent.Id = sessionEventItem.DisplayId;
                sessionEvent.DefinitionId = sessionEventItem.DefinitionKey;
                sessionEvent.Status = sessionEventItem.Status;
            }

            return sessionEvent;
        }

        #endregion

        #region NewLap Extensions

        /// <summary>
        /// The lap is built field by field here instead of through the ILap conversion, so LapId
        /// and TriggerSource stay at their defaults. The id names the composite session: set and
        /// session identifiers from the lap data, session part empty.
        /// </summary>
        public static Models.NewLap ToDto(this INewLapData newLapData)
        {
            Models.NewLap newLap = new Models.NewLap();

            if(newLapData != null)
            {
                newLap.SessionId = new SessionId { Set = newLapData.SetId, CompositeSession = newLapData.SessionId, Session = ObjectId.Empty };
                newLap.Lap = new Models.Lap();
                if (newLapData.Lap.EndTime.HasValue) newLap.Lap.EndTime = newLapData.Lap.EndTime.Value;
                if (newLapData.Lap.LapTime.HasValue) newLap.Lap.LapTime = newLapData.Lap.LapTime.Value;
                newLap.Lap.Name = newLapData.Lap.Name;
                newLap.Lap.Number = newLapData.Lap.Number;
                newLap.Lap.StartTime = newLapData.Lap.StartTime;
            }

            return newLap;
        }

        #endregion

        #region RecorderMappingItem Extensions

        /// <summary>
        /// The mapping ties a recorder to a composite session, so the id is composite-level with an
        /// empty session part.
        /// </summary>
        public static Models.TelemetryMapping ToDto(this IRecorderMappingItem recorderMapping)
        {
            Models.TelemetryMapping telemetryEvent = new Models.TelemetryMapping();

            if (recorderMapping != null)
            {
                telemetryEvent.SessionId = new SessionId { Set = recorderMapping.CompositeSessionContainerId, CompositeSession = recorderMapping.CompositeSessionId, Session = ObjectId.Empty };
                telemetryEvent.RecorderId = recorderMapping.RecorderId;
            }

            return telemetryEvent;
        }

        #endregion 

        #region Page Extensions

        /// <summary>
        /// The page's set is found by matching set numbers, taking the first match. For example,
        /// set number 2 with sets numbered 1 and 2 gives the second set's InstanceIdentifier, and a
        /// number with no match gives Guid.Empty.
        /// </summary>
        public static Models.Page ToDto(this IPageViewModel page, IReadOnlyCollection<ICompositeSessionContainerController> sets)
        {
            var set = sets.FirstOrDefault(s => s.SetNumber == page.Page.CompositeSessionContainerSetNumber);

            return new Models.Page
            {
                Id = page.Page.Guid,
                Title = page.Title,
                TabColor = page.TabColour.ToDto(),
                IsLockedToCurrentAssociation = page.IsLockedToCurrentAssociation,
                SetId = set != null ? set.InstanceIdentifier : Guid.Empty
            };
        }
        
        #endregion Page Extensions

        #region Color Extensions

        /// <summary>
        /// Copies the four channels in alpha, red, green, blue order; the overload below goes the
        /// other way with the same order.
        /// </summary>
        public static Models.Color ToDto(this AtlasColor color)
        {
            return new Models.Color(color.A, color.R, color.G, color.B);
        }

        public static AtlasColor ToDto(this Models.Color color)
        {
            return new AtlasColor(color.Alpha, color.Red, color.Green, color.Blue);
        }

        #endregion Color Extensions

        #region Tracer Extensions

        /// <summary>
        /// Distinct with the category comparer keeps the first tracer met in each category, so a
        /// category's reported IsTracingEnabled is that first tracer's flag.
        /// </summary>
        public static Models.TracerSettings ToDto(this ZenteRix.Diagnostics.Tracer.ITracerManager manager)
        {
            return new Models.TracerSettings
            {
                Categories = manager.Tracers.Distinct(ZenteRix.Diagnostics.Tracer.TracerEqualityComparer.Category).Select(ToDto).ToArray(),
                IsResourceUsageMonitoringEnabled = manager.IsResourceUsageMonitoringEnabled,
                ResourceUsageSampleRateInMs = manager.ResourceUsageSampleRateInMs,
                ResourceUsageSummaryIntervalInMs = manager.ResourceUsageSummaryIntervalInMs,
                IsTracingEnabled = manager.IsTracingEnabled,
                TracingPath = manager.TracingPath
            };
        }

        public static Models.TracerCategory ToDto(this ZenteRix.Diagnostics.Tracer.ITracer tracer)
        {
            return new Models.TracerCategory
            {
                Name = tracer.Category,
                IsTracingEnabled = tracer.IsTracingEnabled
            };
        }

        #endregion Tracer Extensions

        #region Recorder Extensions

        /// <summary>
        /// Enum fields are cast by numeric value, the colour goes through the colour conversion
        /// above, and Id wraps the instance identifier in a new ObjectId.
        /// </summary>
        public static Models.Recorder ToDto(this IRecorder recorder)
        {
            return new Models.Recorder
            {
                AutoExportSessionsEnabled = recorder.AutoExportSessionsEnabled,
                AutoRecordAvailable = recorder.AutoRecordAvailable,
                AutoRecordEnabled = recorder.AutoRecordEnabled,
                DataSource = recorder.DataSource,
                DbEngine = recorder.DbEngine,
                DeleteRecordedSessionOnClose = recorder.DeleteRecordedSessionOnClose,
                Enabled = recorder.Enabled,
                Id = new ObjectId(recorder.InstanceIdentifier),
                Index = recorder.Index,
                IsIdle = recorder.IsIdle,
                IsInitialised = recorder.IsInitialised,
                IsRecording = recorder.IsRecording,
                ManualRecordAvailable = recorder.ManualRecordAvailable,
                Name = recorder.Name,
                PersistenceLevel = (Enums.PersistenceLevel)recorder.PersistenceLevel,
                PromoteToPrimary = recorder.PromoteToPrimary,
                RecorderColor = recorder.RecorderColor.ToDto(),
                RecorderState = (Enums.RecorderState)recorder.RecorderState,
                RegistrationId = recorder.RegistrationId,
                SessionIdentifierText = recorder.SessionIdentifierText,
            };
        }

        #endregion Recorder Extensions

        #region ProfilingService2 Extensions

        /// <summary>
        /// State is cast by numeric value between the two enums.
        /// </summary>
        public static Models.DiagnosticProfilingSettings ToDto(this IProfilingService2 profilingService)
        {
            return new Models.DiagnosticProfilingSettings
            {
                SnapshotPath = profilingService.SnapshotPath,
                State = (Enums.DiagnosticProfilingState)profilingService.State
            };
        }
        

        #endregion ProfilingService2 Extensions



        #region UpdateLoopStatistics Extensions

        /// <summary>
        /// State goes through ToUpdateableState, which maps unknown values to Attached; the timing
        /// and work-count figures copy across unchanged.
        /// </summary>
        public static Models.UpdateableStatistics ToDto(this IUpdateableStats updateableStats)
        {
            return new Models.UpdateableStatistics
            {
                Name = updateableStats.Name,
                State = ToUpdateableState( updateableStats.State),
                InstanceId = updateableStats.InstanceId,
                MeanExecutionTime = updateableStats.MeanExecutionTime,
                MovingMeanExecutionTime = updateableStats.MovingMeanExecutionTime,
                MaxExecutionTime = updateableStats.MaxExecutionTime,
                MovingMaxExecutionTime = updateableStats.MovingMaxExecutionTime,
                MeanPendingWorkCount = updateableStats.MeanPendingWorkCount,
                MovingMeanPendingWorkCount = updateableStats.MovingMeanPendingWorkCount,
                MaxPendingWorkCount = updateableStats.MaxPendingWorkCount,
                MovingMaxPendingWorkCount = updateableStats.MovingMaxPendingWorkCount,
                Overruns = updateableStats.Overruns,
                PendingWorkCount = updateableStats.PendingWorkCount
            };
        }

        /// <summary>
        /// The output array is sized to the source count and filled by index, so entry i describes
        /// the source's updateable i. The overall figures use the same single-updateable
        /// conversion.
        /// </summary>
        public static Models.UpdateLoopStatistics ToDto(this IUpdateLoopStats updateLoopStats)
        {
            var updateableStats = new Models.UpdateableStatistics[updateLoopStats.UpdateablesStats.Count];
            for (int i = 0; i < updateLoopStats.UpdateablesStats.Count; i++)
            {
                updateableStats[i] = updateLoopStats.UpdateablesStats[i].ToDto();
            }
            return new Models.UpdateLoopStatistics
            {
                Statistics = updateLoopStats.OverallStats.ToDto(),
                UpdateablesStatistics = updateableStats,
            };
        }

        #endregion UpdateLoopStatistics Extensions

        #region ConnectionState
        /// <summary>
        /// Unlike the other enum mappers here, a value outside the six listed throws
        /// ArgumentOutOfRangeException instead of falling back, and so does the ServiceConnection
        /// conversion that calls it.
        /// </summary>
        public static Enums.ConnectionState ToDto(this DataSourceConnectionState state)
        {
            switch (state)
            {
                case DataSourceConnectionState.Connecting:
                    return Enums.ConnectionState.Connecting;
                case DataSourceConnectionState.Connected:
                    return Enums.ConnectionState.Connected;
                case DataSourceConnectionState.Disconnecting:
                    return Enums.ConnectionState.Disconnecting;
                case DataSourceConnectionState.Disconnected:
                    return Enums.ConnectionState.Disconnected;
                case DataSourceConnectionState.Faulted:
                    return Enums.ConnectionState.Faulted;
                case DataSourceConnectionState.Unloaded:
                    return Enums.ConnectionState.Unloaded;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
        #endregion ConnectionState

        #region ServiceConnection
        /// <summary>
        /// A null source returns the shared Models.ServiceConnection.Empty rather than a new model.
        /// </summary>
        public static Models.ServiceConnection ToDto(this IServiceDataSource? serviceConnection)
        {
            if (serviceConnection == null) return Models.ServiceConnection.Empty;

            return new Models.ServiceConnection(
                serviceConnection.InstanceIdentifier,
                serviceConnection.FriendlyName,
                serviceConnection.State.ToDto());
        }
        #endregion ServiceConnection

        #region Workbook

        /// <summary>
        /// A null workbook returns the shared Models.Workbook.Empty; State is cast by numeric
        /// value.
        /// </summary>
        public static Models.Workbook ToDto(this IWorkbook? workbook)
        {
            if (workbook == null) return Models.Workbook.Empty;
            return new Models.Workbook
            {
                Filename = workbook.Filename,
                IsLockedToCurrentAssociation = workbook.IsLockedToCurrentAssociation,
                Path = workbook.FilePath,
                State = (Enums.WorkbookState)workbook.State,
                Title = workbook.Title
            };
        }

        #endregion Workbook

        #region Properties

        /// <summary>
        /// A null descriptor returns Models.Property.Empty. The type is sent as an
        /// assembly-qualified name so a client can resolve it.
        /// </summary>
        public static Models.Property ToDto(this PropertyDescriptor property, IDynamicPropertyStateProvider? dynamicPropertyStateProvider)
        {
            if (property == null) return Models.Property.Empty;
            return new Models.Property
            {
                Name = property.Name,
                DisplayName = property.DisplayName,
                Description = property.Description,
                Category = property.Category,
                TypeAssemblyQualifiedName = property.PropertyType.AssemblyQualifiedName,
                IsReadOnly = property.IsReadOnly || (dynamicPropertyStateProvider?.GetPropertyReadOnly(property.Name) ?? false)
            };
        }

        /// <summary>
        /// A null collection gives an empty array. Otherwise the descriptors are sorted by display
        /// name with the default string comparer, then only browsable, non-design-time ones are
        /// kept, and the sort order is preserved through the filter.
        /// </summary>
        public static Models.Property[] ToDto(
            this IReadOnlyCollection<PropertyDescriptor> properties,
            IDynamicPropertyStateProvider? dynamicPropertyStateProvider)
        {
            if (properties == null) return Array.Empty<Models.Property>();
            return properties
                .OrderBy(p => p.DisplayName)
                .Where(p => p.IsBrowsable && !p.DesignTimeOnly)
                .Select(p => p.ToDto(dynamicPropertyStateProvider))
                .ToArray();
        }

        #endregion Properties

        /// <summary>
        /// A null controller yields a default CompareMode. Offset is the time component of the
        /// manual offset.
        /// </summary>
        [SuppressMessage("ReSharper", "ConvertToRecordAssignment")]
        public static Models.CompareMode ToDtoCompareMode(this ICompositeSessionController compositeSessionController)
        {
            var new_compareMode = new Models.CompareMode();

            if(compositeSessionController != null)
            {
                new_compareMode.AutoFitLaps = compositeSessionController.AutoFitLaps;
                new_compareMode.AutoFitLimit = compositeSessionController.AutoFitLimit;
                new_compareMode.Type = compositeSessionController.SessionCompareMode.ToDto();
                new_compareMode.LapNumber = compositeSessionController.CompareLapNumber;
                new_compareMode.Offset = compositeSessionController.ManualOffset.Time;

                // The lap-compare session is the first session whose key equals
                // CompareLapSessionKey. With no match, LapSession keeps its default.
                ISessionController session = compositeSessionController.SessionControllers.FirstOrDefault(sc => sc.Key == compositeSessionController.CompareLapSessionKey);

                if(session != null)
                {
                    new_compareMode.LapSession = new SessionId
                    {
                        Set = (Guid)compositeSessionController.CompositeSessionContainerInstanceIdentifier, 
                        CompositeSession = (Guid)compositeSessionController.InstanceIdentifier, 
                        Session = session.InstanceIdentifier
                    };
                }
                
            }

            return new_compareMode;
        }

        #region Private Helpers

        /// <summary>
        /// Returns false and leaves version as 0.0 when Version.Parse throws, so the out value is
        /// always assigned. "1.2.3" gives Major 1, Minor 2, Build 3, while "1.2" parses with Build
        /// -1.
        /// </summary>
        private static bool ParseVersion(string input, out Version version)
        {
            bool valid = false;
            version = new Version();
            try
            {
                version = Version.Parse(input);
                valid = true;
            }
            catch (Exception)
            {
                // Gracefully handle the version formatting exception.
            }
            return valid;
        }

        /// <summary>
        /// Fills the version text, file path and recorded version numbers on any session model from
        /// a session controller's summary; both the composite-session and session conversions call
        /// it.
        /// </summary>
        private static void SetSessionSummaryProperties(ISessionController sessionController, Models.SessionBase session)
        {
            ISessionSummary summary = sessionController.SessionSummary;
            // The version text is taken from the summary's properties under the key
            // "VersionString" and is set only when that entry exists and is non-null.
            if (sessionController.SessionSummary.Properties.TryGetValue("VersionString", out object? version) && version != null)
            {
                session.Version = version.ToString();
            }

            session.Path = summary.FileSessionPath;

            // The recorded version is parsed separately from the text above. A missing or
            // unparseable value leaves the three number fields at their defaults, and a two-part
            // value sets Build to -1.
            string versionToParse = summary.VersionUsedToRecord;
            if (!string.IsNullOrEmpty(versionToParse) && ParseVersion(versionToParse, out Version parsedVersion))
            {
                session.SessionMajorVersion = parsedVersion.Major;
                session.SessionMinorVersion = parsedVersion.Minor;
                session.SessionBuildNumber = parsedVersion.Build;
            }
        }

        /// <summary>
        /// The program's session states as the automation API numbers them: live ones (recording, paused, started, in
        /// use) as Live, loaded and readable ones as Historical, those being opened as Created, those that cannot be read
        /// as Failed.
        /// </summary>
        private static Enums.SessionState ToSessionState(SessionState state)
        {
            // LiveViewNoConnection is kept apart from the other live states as LiveNotInServer,
            // and Exporting keeps its own value. A state not listed in any case falls through to
            // Historical.
            switch (state)
            {
                case SessionState.RecordingLive:
                case SessionState.Paused:
                case SessionState.Started:
                case SessionState.Active:
                    return Enums.SessionState.Live;
                case SessionState.LiveViewNoConnection: return Enums.SessionState.LiveNotInServer;
                case SessionState.Undefined:
                case SessionState.Loading:
                case SessionState.Opening:
                    return Enums.SessionState.Created;
                case SessionState.Exporting: return Enums.SessionState.Exporting;
                case SessionState.Abandoned:
                case SessionState.Deleted:
                case SessionState.Invalid:
                case SessionState.Ignored:
                case SessionState.Faulty:
                    return Enums.SessionState.Failed;
            }
            // Historical, Loaded, Open, Available, Empty, Synced and Invalidated: a session whose data are stored.
            return Enums.SessionState.Historical;
        }

        /// <summary>
        /// The four states map by name; any other value returns Attached.
        /// </summary>
        private static Enums.UpdateableState ToUpdateableState(ZenteRix.Api.UpdateableState state)
        {
            switch(state)
            {
                case ZenteRix.Api.UpdateableState.Attached: return Enums.UpdateableState.Attached;
                case ZenteRix.Api.UpdateableState.Attaching: return Enums.UpdateableState.Attaching;
                case ZenteRix.Api.UpdateableState.Detached: return Enums.UpdateableState.Detached;
                case ZenteRix.Api.UpdateableState.Detaching: return Enums.UpdateableState.Detaching;
            }
            return Enums.UpdateableState.Attached;
        }

        #endregion Private Helpers
    }
}
