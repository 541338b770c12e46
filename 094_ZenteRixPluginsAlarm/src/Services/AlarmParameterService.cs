/*
 * Finds or creates the AlarmParameter entries that bind an alarm's parameter identifier to a
 * parameter controller in each composite session of a session container. Each lookup goes through
 * the container's parameter set provider. An AlarmParameter already stored is reused; otherwise
 * the session's parameter is added to an AlarmParameterSetController for that alarm and container,
 * and a new AlarmParameter is stored. RefreshAlarmParameters walks every container for one alarm,
 * while RefreshParameters walks every alarm for one session and queues the lookups that fail.
 * Queued RefreshData items come back through the batch base class, and each failure is queued
 * again with a higher attempt count until the limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal sealed class AlarmParameterService : BatchProcessingUpdateableBase<AlarmParameterService.RefreshData>, IAlarmParameterService
    {
        /// <summary>
        /// Immutable retry item for one alarm in one composite session of one container.
        /// RefreshAttemptCount is 0 when RefreshParameters queues it and grows by one each time
        /// ProcessAction queues it again.
        /// </summary>
        internal class RefreshData
        {
            public RefreshData(AlarmInfo alarmInfo, CompositeSessionContainerIdentifier containerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier, int refreshAttemptCount)
            {
                AlarmInfo = alarmInfo;
                ContainerIdentifier = containerIdentifier;
                CompositeSessionIdentifier = compositeSessionIdentifier;
                RefreshAttemptCount = refreshAttemptCount;
            }

            public AlarmInfo AlarmInfo { get; }

            public CompositeSessionIdentifier CompositeSessionIdentifier { get; }

            public CompositeSessionContainerIdentifier ContainerIdentifier { get; }

            public int RefreshAttemptCount { get; }
        }

        private readonly IAlarmInfoStore alarmInfoStore;

        /// <summary>
        /// Set controllers are looked up by alarm info and container identifier, and
        /// TryRefreshParameter adds one only when that lookup finds none.
        /// </summary>
        private readonly IAlarmParameterSetControllerStore alarmParameterSetControllerStore;

        private readonly IAlarmParameterSetProviderStore alarmParameterSetProviderStore;

        private readonly IAlarmParameterStore alarmParameterStore;

        private readonly ISessionService sessionService;

        /// <summary>
        /// The base class receives a one-second interval, and items given to Push reach OnProcess
        /// as batches.
        /// </summary>
        public AlarmParameterService(IComponentResolver componentResolver, IAlarmParameterStore alarmParameterStore, IAlarmInfoStore alarmInfoStore, ISessionService sessionService, IAlarmParameterSetControllerStore alarmParameterSetControllerStore, IAlarmParameterSetProviderStore alarmParameterSetProviderStore)
            : base(componentResolver, TimeSpan.FromSeconds(1.0))
        {
            this.alarmParameterStore = alarmParameterStore;
            this.alarmInfoStore = alarmInfoStore;
            this.sessionService = sessionService;
            this.alarmParameterSetControllerStore = alarmParameterSetControllerStore;
            this.alarmParameterSetProviderStore = alarmParameterSetProviderStore;
        }

        /// <summary>
        /// Matches on the parameter identifier alone, so the result covers every container and
        /// session already stored. It only reads the store and creates nothing.
        /// </summary>
        public IReadOnlyList<AlarmParameter> GetAlarmParameters(AlarmInfo alarmInfo)
        {
            return alarmParameterStore.Elements.Where((AlarmParameter x) => x.ParameterController.Parameter?.Identifier == alarmInfo.ParameterIdentifier).ToList();
        }

        /// <summary>
        /// A null, empty or whitespace identifier gives an empty list without touching any store.
        /// The containers are copied to an array before the loop, and a container with no matching
        /// provider is skipped. Unlike RefreshParameters, this method does not queue failed lookups
        /// for retry.
        /// </summary>
        public IReadOnlyList<AlarmParameter> RefreshAlarmParameters(AlarmInfo alarmInfo)
        {
            if (string.IsNullOrWhiteSpace(alarmInfo.ParameterIdentifier))
            {
                return new List<AlarmParameter>();
            }

            List<AlarmParameter> list = new List<AlarmParameter>();
            ICompositeSessionContainerController[] array = sessionService.CompositeSessionContainerControllers.ToArray();
            foreach (ICompositeSessionContainerController cont in array)
            {
                IParameterSetProvider parameterSetProvider = alarmParameterSetProviderStore.Elements.FirstOrDefault((IParameterSetProvider x) => x.CompositeSessionContainerController.InstanceIdentifier == cont.InstanceIdentifier);
                if (parameterSetProvider == null)
                {
                    continue;
                }

                // Looked up once per container and passed by ref. When the first session creates
                // the set controller, the later sessions in the same container reuse it instead of
                // adding another.
                AlarmParameterSetController alarmParameterSetController = alarmParameterSetControllerStore.Elements.FirstOrDefault((AlarmParameterSetController x) => x.AlarmInfo == alarmInfo && x.CompositeSessionContainerIdentifier == cont.InstanceIdentifier);
                ICompositeSessionController[] array2 = cont.CompositeSessions.ToArray();
                foreach (ICompositeSessionController item in array2)
                {
                    if (TryRefreshParameter(alarmInfo, item.InstanceIdentifier, parameterSetProvider, ref alarmParameterSetController, out var alarmParameter))
                    {
                        list.Add(alarmParameter);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Works on one session in one container. Every alarm with a non-empty parameter identifier
        /// is tried, and each one that fails now is queued with attempt count 0. Nothing happens if
        /// the container has no provider.
        /// </summary>
        public void RefreshParameters(CompositeSessionContainerIdentifier containerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier)
        {
            IParameterSetProvider parameterSetProvider = alarmParameterSetProviderStore.Elements.FirstOrDefault((IParameterSetProvider x) => x.CompositeSessionContainerController.InstanceIdentifier == containerIdentifier);
            if (parameterSetProvider == null)
            {
                return;
            }

            foreach (AlarmInfo item in from x in alarmInfoStore.Elements
                                       where !string.IsNullOrEmpty(x.ParameterIdentifier)
                                       select x)
            {
                AlarmParameterSetController alarmParameterSetController = alarmParameterSetControllerStore.Elements.FirstOrDefault((AlarmParameterSetController x) => x.AlarmInfo == item && x.CompositeSessionContainerIdentifier == containerIdentifier);
                if (!TryRefreshParameter(item, compositeSessionIdentifier, parameterSetProvider, ref alarmParameterSetController, out var _))
                {
                    Push(new RefreshData(item, containerIdentifier, compositeSessionIdentifier, 0));
                }
            }
        }

        /// <summary>
        /// Items are handled one at a time in batch order. A failing item queues a new item and
        /// does not stop the rest of the batch.
        /// </summary>
        protected override void OnProcess(IReadOnlyList<RefreshData> batch)
        {
            foreach (RefreshData item in batch)
            {
                ProcessAction(item);
            }
        }

        /// <summary>
        /// Returns true when nothing is left to do and false when a later retry may succeed. True
        /// with a null alarmParameter means the session is not in the provider's container. True
        /// with a value means an existing or newly stored AlarmParameter. When a new set controller
        /// is created, it is written back through the ref argument, so the caller's variable is
        /// updated too.
        /// </summary>
        private bool TryRefreshParameter(AlarmInfo alarmInfo, CompositeSessionIdentifier compositeSessionIdentifier, IParameterSetProvider parameterSetProvider, ref AlarmParameterSetController alarmParameterSetController, out AlarmParameter alarmParameter)
        {
            alarmParameter = null;
            ICompositeSessionContainerController container = parameterSetProvider.CompositeSessionContainerController;
            ICompositeSessionController compositeSessionController = container.CompositeSessions.FirstOrDefault((ICompositeSessionController x) => x.InstanceIdentifier == compositeSessionIdentifier);
            if (compositeSessionController == null)
            {
                return true;
            }

            alarmParameter = alarmParameterStore.Elements.FirstOrDefault((AlarmParameter x) => x.CompositeSessionIdentifier == compositeSessionController.InstanceIdentifier && x.CompositeSessionContainerIdentifier == container.InstanceIdentifier && x.ParameterController.Parameter?.Identifier == alarmInfo.ParameterIdentifier);
            if (alarmParameter != null)
            {
                return true;
            }

            // Only the first session controller of the composite session is asked for the
            // parameter. If there are no session controllers, or no parameter has that identifier,
            // the result is false so the caller can retry.
            ISessionController sessionController = compositeSessionController.SessionControllers.FirstOrDefault();
            IParameter parameter = sessionController?.GetParameter(alarmInfo.ParameterIdentifier);
            if (parameter == null)
            {
                return false;
            }

            // The composite session key is set on the parameter before it is added, because the
            // parameter controller is found below by this same key.
            parameter.CompositeSessionKey = compositeSessionController.Key;
            if (alarmParameterSetController == null)
            {
                // A null result from AddParameter ends this attempt with false.
                IParameterSetController parameterSetController = parameterSetProvider.AddParameter(parameter, false);
                if (parameterSetController == null)
                {
                    return false;
                }

                alarmParameterSetController = new AlarmParameterSetController(alarmInfo, container.InstanceIdentifier, parameterSetController);
                alarmParameterSetControllerStore.Add(alarmParameterSetController);
            }

            IParameterController parameterController = alarmParameterSetController.ParameterSetController.ParameterControllers.FirstOrDefault((IParameterController x) => x.CompositeSessionKey == compositeSessionController.Key);
            if (parameterController == null)
            {
                return false;
            }

            // A controller that has no parameter is synchronised with the session's parameter and
            // keeps its current color.
            if (parameterController.Parameter == null)
            {
                parameterController.SynchroniseParameter(parameter, parameterController.Color);
            }

            alarmParameter = new AlarmParameter(parameterController, sessionController.InstanceIdentifier, compositeSessionController.InstanceIdentifier, container.InstanceIdentifier);
            alarmParameterStore.Add(alarmParameter);
            return true;
        }

        /// <summary>
        /// Retries one queued item, and drops it if its container no longer has a provider. Worked
        /// count: the first item has count 0, and each failure queues a new item with count+1 while
        /// the count is below 100. Items with counts 0 through 100 are therefore tried, which is
        /// 101 queued attempts after the direct one in RefreshParameters.
        /// </summary>
        private void ProcessAction(RefreshData refreshData)
        {
            IParameterSetProvider parameterSetProvider = alarmParameterSetProviderStore.Elements.FirstOrDefault((IParameterSetProvider x) => x.CompositeSessionContainerController.InstanceIdentifier == refreshData.ContainerIdentifier);
            if (parameterSetProvider == null)
            {
                return;
            }

            AlarmParameterSetController alarmParameterSetController = alarmParameterSetControllerStore.Elements.FirstOrDefault((AlarmParameterSetController x) => x.AlarmInfo == refreshData.AlarmInfo && x.CompositeSessionContainerIdentifier == refreshData.ContainerIdentifier);
            if (!TryRefreshParameter(refreshData.AlarmInfo, refreshData.CompositeSessionIdentifier, parameterSetProvider, ref alarmParameterSetController, out var _) && refreshData.RefreshAttemptCount < 100)
            {
                Push(new RefreshData(refreshData.AlarmInfo, refreshData.ContainerIdentifier, refreshData.CompositeSessionIdentifier, refreshData.RefreshAttemptCount + 1));
            }
        }
    }
}
