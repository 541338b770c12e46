/*
 * Exposes automation operations for displays, numeric displays, pages, parameter data access,
 * recorders and transient session data. Each request is turned into calls on view models,
 * controllers or data services, and failures are reported as sender or receiver faults. Display
 * and page work runs inside CallOnMainThread, but string arguments are checked on the calling
 * thread first. Parameter data access marshals only the session-key lookup to the main thread and
 * then calls the data adapter on the calling thread. Several page operations briefly make the
 * target page active and then reactivate the page that was active before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Server.Properties;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;
using SELNEVO.Core;
using AutomationObjectId = ZenteRix.Automation.Api.Models.ObjectId;
using ObjectId = ZenteRix.Automation.Api.Models.ObjectId;
using Page = ZenteRix.Automation.Api.Models.Page;
using ParameterValues = ZenteRix.Automation.Api.Models.ParameterValues;
using SampleMode = ZenteRix.Automation.Api.Enums.SampleMode;
using StatisticOption = ZenteRix.Automation.Api.Enums.StatisticOption;
using StatisticsData = ZenteRix.Automation.Api.Models.StatisticsData;

namespace ZenteRix.Automation.Server.Services
{
    public abstract partial class AutomationServiceBase : IAlarmsService,
                                                  IApplicationService,
                                                  IApplicationServiceWeb,
                                                  IDataSourceService,
                                                  IDiagnosticsService,
                                                  IDialogProviderService,
                                                  IDisplayService,
                                                  INumericDisplayService,
                                                  IPageService,
                                                  IParameterDataAccessService,
                                                  IRecorderService,
                                                  ZenteRix.Automation.Api.ISessionService,
                                                  ISetService,
                                                  ISummaryDisplayService,
                                                  ITimeBaseService,
                                                  ITimeBaseServiceWeb,
                                                  ITracerService,
                                                  IUpdateLoopStatisticsService,
                                                  IWaveformDisplayService,
                                                  IWorkbookService,
                                                  IAutomationService                                                  
    {
		#region IDisplayService Members

        public void SetDisplayLockedToCurrentAssociation(AutomationObjectId displayId, Boolean isLockedToCurrentAssociation)
        {
            CallOnMainThread(() => FindDisplay<DisplayServiceFault>(displayId).IsLockedToCurrentAssociation = isLockedToCurrentAssociation);
        }

        // Empty or whitespace identifiers and property names are rejected before marshalling, so a
        // bad argument faults without touching the UI. Otherwise the display is resolved first,
        // then the parameter set controller matching the string identifier. A ParameterProperties
        // wrapper applies the one value.
        public void SetDisplayParameterPropertyValue(AutomationObjectId displayId, String parameterIdentifier, String propertyName, Value propertyValue)
        {
            if (String.IsNullOrWhiteSpace(parameterIdentifier))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("parameterIdentifier", Resources.ParameterIdentifierCannotBeEmpty), "InvalidParameterIdentifier", "SetDisplayParameterPropertyValue");
            }

            if (String.IsNullOrWhiteSpace(propertyName))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("propertyName", Resources.PropertyNameCannotBeEmpty), "InvalidPropertyName", "SetDisplayParameterPropertyValue");
            }

            CallOnMainThread(() =>
            {
                var display = FindDisplay<DisplayServiceFault>(displayId);
                var parameterSet = FindDisplayParameter<DisplayServiceFault>(display, parameterIdentifier);
                // The using block disposes the wrapper even when SetPropertyValue throws, so each
                // call gets a fresh wrapper over the shared parameterPropertiesController.
                using (var props = new ParameterProperties(parameterPropertiesController, display, parameterSet))
                    props.SetPropertyValue(propertyName, propertyValue);
            });
        }

        public void SetDisplayPropertyValue(AutomationObjectId displayId, String propertyName, Value propertyValue)
        {
            if (String.IsNullOrWhiteSpace(propertyName))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("propertyName", Resources.PropertyNameCannotBeEmpty), "InvalidPropertyName", "SetDisplayPropertyValue");
            }

            CallOnMainThread(() =>
            {
                var display = FindDisplay<DisplayServiceFault>(displayId);
                // Same pattern as the parameter variant: a short-lived DisplayProperties over the
                // shared controller, disposed after the single set.
                using (var props = new DisplayProperties(displayPropertiesController, display))
                    props.SetPropertyValue(propertyName, propertyValue);
            });
        }

        // A display with no composite session container controller is silently ignored. Only the
        // Paused state resumes play; any other panner state, including playing, leads to a pause.
        public void TogglePause(AutomationObjectId displayId)
        {
            CallOnMainThread(() =>
            {
                var display = FindDisplay<DisplayServiceFault>(displayId);
                var controller = display.CompositeSessionContainerController;
                if (controller != null)
                {
                    if (controller.PannerState() == PanningState.Paused)
                        controller.PlayPanner();
                    else
                        controller.PausePanner();
                }
            });
        }

        // Matches on the controller's instance identifier, cast to the automation id type, rather
        // than on its parameter identifier. No match raises the caller's fault type with code
        // NoParameterFound.
        private static IParameterSetController FindDisplayParameter<TFault>(IDisplayViewModel display, AutomationObjectId parameterInstanceIdentifier) where TFault : new()
        {
            var parameterSet = display.ParameterSetProvider.ParameterSetControllers.FirstOrDefault(p => (AutomationObjectId)p.InstanceIdentifier == parameterInstanceIdentifier);
            if (parameterSet == null)
            {
                throw FaultFactory.CreateSenderFault<TFault>("NoParameterFound", "FindDisplayParameter");
            }

            return parameterSet;
        }

        // Resolves in two steps: FindParameterSet turns the string into a container parameter set,
        // then the controller with that set's Identifier is picked. Either step failing raises
        // NoParameterFound, tagged with the method that failed.
        private static IParameterSetController FindDisplayParameter<TFault>(IDisplayViewModel display, String parameterIdentifier) where TFault : new()
        {
            var parameterSet = FindParameterSet<TFault>(display, parameterIdentifier);
            var parameterSetController = display.ParameterSetProvider.ParameterSetControllers.FirstOrDefault(p => p.Identifier == parameterSet.Identifier);
            if (parameterSetController == null)
            {
                throw FaultFactory.CreateSenderFault<TFault>("NoParameterFound", "FindDisplayParameter");
            }

            return parameterSetController;
        }

        // Sessions are searched in list order and the loop stops at the first session that knows
        // the identifier. If that session's parameter has no match in the container's Parameters,
        // the result stays null and faults; later sessions are not tried.
        private static IParameterSet FindParameterSet<TFault>(IDisplayViewModel display, String parameterIdentifier) where TFault : new()
        {
            IReadOnlyList<ICompositeSessionController> sessions = display.CompositeSessionContainerController.CompositeSessions;
            IParameterSet parameterSet = null;

            foreach (ICompositeSessionController session in sessions)
            {
                var parameter = session.GetParameterByIdentifier(parameterIdentifier);
                if (parameter != null)
                {
                    // Matches on the identifier the session reports for the parameter, not on the
                    // raw string the caller passed in.
                    parameterSet = display.CompositeSessionContainerController.Parameters.FirstOrDefault(p => p.Identifier == parameter.Identifier);
                    break;
                }
            }

            if (parameterSet == null)
            {
                throw FaultFactory.CreateSenderFault<TFault>("NoParameterFound", "FindParameterSet");
            }

            return parameterSet;
        }

        #endregion

        private void InitDisplayService(IComponentResolver componentResolver)
        {
        }

        #region INumericDisplayService Members

        // Both the lookup of the per-display implementation and the call into it run on the main
        // thread. An unknown display yields NumericDisplayServiceFault with code
        // NoNumericDisplayFound.
        public NumericDisplayParameter[] GetNumericDisplayParameters(ObjectId displayId)
        {
            return CallOnMainThread(() => GetAutomationServiceImplementation<INumericDisplayService, NumericDisplayServiceFault>(displayId, "NoNumericDisplayFound").GetNumericDisplayParameters(displayId));
        }

        #endregion

        private void InitNumericDisplayService(IComponentResolver componentResolver)
        {
        }

        #region IPageService Members

        public void ActivatePage(ObjectId pageId)
        {
            CallOnMainThread(() => FindPage<PageServiceFault>(pageId).IsActive = true);
        }

        // A page locked to its current association faults before anything changes. An empty set id
        // passes a null set number instead of looking up a set.
        public void AssociateSetToPage(ObjectId pageId, ObjectId setId)
        {
            CallOnMainThread(() =>
            {
                IPageViewModel page = FindPage<PageServiceFault>(pageId);
                if (page.IsLockedToCurrentAssociation)
                {
                    throw FaultFactory.CreateSenderFault<PageServiceFault>("SetAssociationLocked", "AssociateSetToPage");
                }

                Int32? setNumber = null;
                if (!setId.IsEmpty)
                {
                    ICompositeSessionContainerController set = FindSet<PageServiceFault>(setId);
                    setNumber = set.SetNumber;
                }

                // If page B is targeted while A is active, B is activated, the association is
                // applied, then A is reactivated. If no page was active, B stays active
                // afterwards. If B was already active, nothing is switched.
                IPageViewModel originalActivePage = ActivePage;
                if (page != originalActivePage)
                {
                    page.IsActive = true;
                }
                page.SetActiveSetAssociation(true, setNumber);
                if (originalActivePage != null && page != originalActivePage)
                {
                    originalActivePage.IsActive = true;
                }
            });
        }

        // The duplicate is requested by sending a DuplicatePage signal on the bus. The new page is
        // identified by the PageUpdated event it raises, then converted with the current session
        // containers.
        public Page DuplicatePage(ObjectId pageId)
        {
            return CallOnMainThread(() =>
            {
                IPageViewModel page = FindPage<PageServiceFault>(pageId);
                return MonitorForNewPage<PageServiceFault>(() => signalBus.Send(new DuplicatePage(page.Page))).ToDto(sessionService.CompositeSessionContainerControllers);
            });
        }

        // Uses the same activate-and-restore pattern as AssociateSetToPage. The display DTOs are
        // built while the target page is active, before the original page is reactivated.
        public Display[] GetDisplaysOfPage(ObjectId pageId)
        {
            return CallOnMainThread(() =>
            {
                var page = FindPage<PageServiceFault>(pageId);
                var originalActivePage = ActivePage;
                if (page != originalActivePage)
                {
                    page.IsActive = true;
                }
                var result = page.Displays.Select(d => d.ToDto()).ToArray();
                if (originalActivePage != null && page != originalActivePage)
                {
                    originalActivePage.IsActive = true;
                }
                return result;
            });
        }

        public Page GetPage(ObjectId pageId)
        {
            return CallOnMainThread(() => FindPage<PageServiceFault>(pageId).ToDto(sessionService.CompositeSessionContainerControllers));
        }

        // The page is looked up first, so an unknown id faults before the count check. Removal is
        // refused whenever only one page exists. ForceRemove is set before IsOpen is cleared.
        public void RemovePage(ObjectId pageId)
        {
            CallOnMainThread(() =>
            {
                var page = FindPage<PageServiceFault>(pageId);
                if (pageService.GetAllPages().Count == 1)
                    throw FaultFactory.CreateReceiverFault<PageServiceFault>("MinimumPagesReached", "RemovePage");
                page.ForceRemove = true;
                page.IsOpen = false;
            });
        }

        // The title is validated on the calling thread. Whitespace-only titles count as empty.
        public void RenamePage(ObjectId pageId, String title)
        {
            if (String.IsNullOrWhiteSpace(title))
            {
                throw FaultFactory.CreateSenderFault(new InvalidArgumentFault("title", Resources.TitleCannotBeEmpty), "InvalidTitle", "RenamePage");
            }

            CallOnMainThread(() => FindPage<PageServiceFault>(pageId).Title = title);
        }

        public void SetPageLockedToCurrentAssociation(ObjectId pageId, Boolean isLockedToCurrentAssociation)
        {
            CallOnMainThread(() => FindPage<PageServiceFault>(pageId).IsLockedToCurrentAssociation = isLockedToCurrentAssociation);
        }

        // The automation colour is converted to the view model's colour type before assignment.
        public void SetPageTabColor(ObjectId pageId, Color color)
        {
            CallOnMainThread(() => FindPage<PageServiceFault>(pageId).TabColour = color.ToDto());
        }

        #endregion

        private void InitPageService(IComponentResolver componentResolver)
        {
        }

        // The handler is attached before createPage runs and detached in finally, so it never
        // outlives this call, even when createPage throws. Only events raised before createPage
        // returns are seen. If several arrive, the last page wins. With none, a FailedToCreatePage
        // receiver fault is raised; otherwise the page is resolved by its Guid.
        IPageViewModel MonitorForNewPage<TFault>(Action createPage) where TFault : new()
        {
            ZenteRix.Api.Model.Page newPage = null;
            EventHandler<PageEventArgs> handler = (sender, args) => newPage = args.Page;

            pageService.PageUpdated += handler;
            try
            {
                createPage();
            }
            finally
            {
                pageService.PageUpdated -= handler;
            }

            if (newPage == null)
            {
                throw FaultFactory.CreateReceiverFault<TFault>("FailedToCreatePage", "MonitorForNewPage");
            }

            return FindPage<TFault>((AutomationObjectId)newPage.Guid);
        }

        #region IParameterDataAccessService Members

        // Shares the private overload with GetWeightedDataStatistics; the two differ only in the
        // weighted flag.
        public StatisticsData GetDataStatistics(SessionId sessionId, String parameterIdentifier, Int64 startTime, Int64 duration, StatisticOption statisticOptions)
        {
            return GetDataStatistics(sessionId, parameterIdentifier, startTime, duration, statisticOptions, false);
        }

        // numberOfSamples is narrowed to Int32 for the data access call. The mode is mapped
        // through ToAtlasSampleMode.
        public ParameterValues GetNextData(SessionId sessionId, String parameterIdentifier, Int64 numberOfSamples, SampleMode sampleMode, Boolean interpolate)
        {
            Double[] data;
            SELNEVO.Core.DataStatusType[] status;
            GetPda(sessionId, parameterIdentifier).GetNextData((Int32)numberOfSamples, ToAtlasSampleMode(sampleMode), interpolate, out data, out status);
            // SampleCount echoes the requested count, not the length of the returned data array.
            return new ParameterValues { Data = data, DataStatus = status.ToDto(), SampleCount = numberOfSamples };
        }

        public ParameterValues GetNextSamples(SessionId sessionId, String parameterIdentifier, Int64 numberOfSamples)
        {
            return GetPda(sessionId, parameterIdentifier).GetNextSamples((Int32)numberOfSamples).ToDto();
        }

        public ParameterValues GetNextSamplesToTime(SessionId sessionId, String parameterIdentifier, Int64 endTime)
        {
            return GetPda(sessionId, parameterIdentifier).GetNextSamples(endTime).ToDto();
        }

        public ParameterValues GetPreviousSamples(SessionId sessionId, String parameterIdentifier, Int64 numberOfSamples)
        {
            return GetPda(sessionId, parameterIdentifier).GetPreviousSamples((Int32)numberOfSamples).ToDto();
        }

        // The estimate maps session keys to nullable counts. If it has no entries, the call faults
        // before any lookup.
        public Int64 GetSamplesCountEstimate(SessionId sessionId, String parameterIdentifier, Int64 startTime, Int64 endTime)
        {
            var estimate = GetPda(sessionId, parameterIdentifier).GetSamplesCountEstimate(startTime, endTime);
            if (estimate.Count <= 0 )
            {
                throw FaultFactory.CreateReceiverFault<ParameterDataAccessServiceFault>("SampleCountEstimate<=0", "GetSamplesCountEstimate");
            }

            long? result;

            if(sessionId.IsValidSession())
            {
                var key = GetSessionKey<ParameterDataAccessServiceFault>(sessionId);
                // TryGetValue leaves result null when the key is absent, which leads to the
                // CountIsNull fault below.
                estimate.TryGetValue(key, out result);
            }
            else
            {
                // Without a valid session id, the first value in the map's enumeration order is
                // used.
                result = estimate.Values.FirstOrDefault();
            }

            if (result == null)
            {
                throw FaultFactory.CreateReceiverFault<ParameterDataAccessServiceFault>("CountIsNull", "GetSamplesCountEstimate");
            }

            return result.Value;
        }

        public StatisticsData GetWeightedDataStatistics(SessionId sessionId, String parameterIdentifier, Int64 startTime, Int64 duration, StatisticOption statisticOptions)
        {
            return GetDataStatistics(sessionId, parameterIdentifier, startTime, duration, statisticOptions, true);
        }

        public void Goto(SessionId sessionId, String parameterIdentifier, Int64 time)
        {
            GetPda(sessionId, parameterIdentifier).GoTo(time);
        }

        public void SetSampleIncrement(SessionId sessionId, String parameterIdentifier, Int64 sampleIncrement)
        {
            GetPda(sessionId, parameterIdentifier).SetSampleIncrement(sampleIncrement);
        }

        // statisticOptions is cast straight to the data access enum, so the two enums' underlying
        // values must line up. The weighted flag is passed through unchanged.
        StatisticsData GetDataStatistics(SessionId sessionId, String parameterIdentifier, Int64 startTime, Int64 duration, StatisticOption statisticOptions, Boolean weightedStatistics)
        {
            Double min, max, mean, rms, stdDev;
            Int64 minTime, maxTime;
            SELNEVO.Core.DataStatusType minStatus, maxStatus;
            Double numerator, denominator;
            Int32 validDataCount;
            ILap lap;
            Double singleMean, singleStdDev, positiveMean, positiveStdDev, negativeMean, negativeStdDev, lowMean, lowStdDev;
            // Worked example for the sum-of-squares argument: with rms 2 and denominator 5, the
            // value passed is 2 * 2 * 5 = 20.
            GetPda(sessionId, parameterIdentifier).GetDataStatistics(startTime, duration, (ZenteRix.Api.Data.ParameterDataAccess.StatisticOption)statisticOptions, weightedStatistics, out min, out max, out mean, out rms, out stdDev, out minTime, out maxTime, out minStatus, out maxStatus, out numerator, out denominator, out validDataCount, out lap, out singleMean, out singleStdDev, out positiveMean, out positiveStdDev, out negativeMean, out negativeStdDev, out lowMean, out lowStdDev);
            // In the constructor's order; the sum of squares is the RMS squared over the (weighted) count. The data access
            // gives no delta, absolute, start, end, geometric mean or regression values: those stay 0 as when unset.
            return new StatisticsData(0, max, min, mean, stdDev, maxTime, minTime, maxStatus.ToDto(), minStatus.ToDto(), numerator, rms * rms * denominator, validDataCount, 0, 0, 0, 0, 0, 0, 0, 0);
        }

        // Only the session-key lookup runs on the main thread; fetching the adapter and every data
        // call made on it run on the caller's thread. A missing adapter is a sender fault,
        // NoPdaFound.
        private ICompositePdaAdapter GetPda(SessionId sessionId, String parameterIdentifier)
        {
            var sessionKey = CallOnMainThread(() => GetCompositeSessionKey<ParameterDataAccessServiceFault>(sessionId));
            var pda = pdaService.GetCompositePda(sessionKey, parameterIdentifier);
            if (pda == null)
            {
                throw FaultFactory.CreateSenderFault<ParameterDataAccessServiceFault>("NoPdaFound", "GetPda");
            }

            return pda;
        }

        #endregion

        // Sets pdaService, which GetPda needs before any parameter data access call.
        private void InitParameterDataAccessService(IComponentResolver componentResolver)
        {
            pdaService = componentResolver.Resolve<IPdaService>();
        }

        // Maps each listed automation mode to the member of the same name. Any other value falls
        // to Average.
        private static ZenteRix.Api.SampleMode ToAtlasSampleMode(SampleMode sampleMode)
        {
            switch (sampleMode)
            {
                case SampleMode.Auto:
                    return ZenteRix.Api.SampleMode.Auto;
                case SampleMode.Raw:
                    return ZenteRix.Api.SampleMode.Raw;
                case SampleMode.Filtered:
                    return ZenteRix.Api.SampleMode.Filtered;
                case SampleMode.Resampled:
                    return ZenteRix.Api.SampleMode.Resampled;
                case SampleMode.Hybrid:
                    return ZenteRix.Api.SampleMode.Hybrid;
                default:
                    return ZenteRix.Api.SampleMode.Average;
            }
        }

        #region IRecorderService Members

        // Unlike the display and page methods, recorder calls run on the caller's thread without
        // CallOnMainThread.
        public Recorder GetRecorder(ObjectId recorderId)
        {
            return FindRecorder<RecorderServiceFault>(recorderId).ToDto();
        }

        // An auto-recording recorder is refused before the recording state is checked. Starting
        // one that is already recording is a receiver fault, not a no-op.
        public void StartRecorder(ObjectId recorderId)
        {
            var recorder = FindRecorder<RecorderServiceFault>(recorderId);
            if (recorder.AutoRecordEnabled)
            {
                throw FaultFactory.CreateReceiverFault<RecorderServiceFault>("AutoRecordIsEnabled", "StartRecorder");
            }
            if (recorder.IsRecording)
            {
                throw FaultFactory.CreateReceiverFault<RecorderServiceFault>("AlreadyRecording", "StartRecorder");
            }

            recorder.StartRecording();
        }

        // Mirrors StartRecorder: auto-record is checked first, and stopping a recorder that is not
        // recording faults.
        public void StopRecorder(ObjectId recorderId)
        {
            var recorder = FindRecorder<RecorderServiceFault>(recorderId);
            if (recorder.AutoRecordEnabled)
            {
                throw FaultFactory.CreateReceiverFault<RecorderServiceFault>("AutoRecordIsEnabled", "StopRecorder");
            }
            if (!recorder.IsRecording)
            {
                throw FaultFactory.CreateReceiverFault<RecorderServiceFault>("NotRecording", "StopRecorder");
            }

            recorder.StopRecording();
        }

        #endregion

        private void InitRecorderService(IComponentResolver componentResolver)
        {
        }

        #region ISessionService Members

        // Only the session lookup is marshalled to the main thread; the data is added on the
        // calling thread. A false return from AddData becomes a DataNotAdded receiver fault.
        public void AddDataToTransientParameter(SessionId sessionId, String parameterIdentifier, Int64 startTime, Int64 interval, Double[] values)
        {
            var compositeSessionController = CallOnMainThread(() => FindCompositeSession<SessionServiceFault>(sessionId));
            if (!transientDataService.AddData(compositeSessionController, parameterIdentifier, startTime, interval, values))
            {
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("DataNotAdded", "AddDataToTransientParameter");
            }
        }

        #endregion
    }
}
