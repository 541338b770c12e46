using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Model;
using ZenteRix.Api.Signals;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionService"/>: the sets of the program (each added set takes the lowest free set number)
    /// and the composite sessions loaded into them. Loading SQL Race sessions waits for issue [D]: load
    /// requests are refused and logged.
    /// </summary>
    public sealed class SessionService : ISessionService
    {
        private readonly object sync = new object();
        private readonly List<CompositeSessionContainerController> containers = new List<CompositeSessionContainerController>();
        private readonly ISignalBus signalBus;
        private readonly ILogger logger;

        public SessionService(ISignalBus signalBus, ILogger logger)
        {
            this.signalBus = signalBus;
            this.logger = logger;
        }

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionColorChanged;

        public event EventHandler<ContainerCompositeSessionCollectionChangedEventArgs> CompositeSessionContainerCollectionChanged;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionParametersChanged;

        public event EventHandler<IdentifierEventArgs<CompositeSessionContainerIdentifier>> CompositeSessionContainerRemoving;

        public IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers
        {
            get
            {
                lock (sync)
                {
                    return containers.Cast<ICompositeSessionContainerController>().ToList();
                }
            }
        }

        public ICompositeSessionContainerController AddCompositeSessionContainer()
        {
            lock (sync)
            {
                var setNumber = 1;
                while (containers.Any(c => c.SetNumber == setNumber))
                {
                    setNumber++;
                }

                var container = new CompositeSessionContainerController(setNumber);
                containers.Add(container);
                signalBus.Send(new CompositeSessionContainerAdded(container));
                return container;
            }
        }

        public void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            CompositeSessionContainerRemoving?.Invoke(this, new IdentifierEventArgs<CompositeSessionContainerIdentifier>(compositeSessionContainerIdentifier));
            CompositeSessionContainerController container;
            lock (sync)
            {
                container = containers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier);
                if (container == null)
                {
                    return;
                }

                containers.Remove(container);
            }

            UnloadSessionsOf(container);
            signalBus.Send(new CompositeSessionContainerRemoved(container));
        }

        public bool QueueSessionLoadRequest(ISessionLoadRequest sessionLoadRequest, IList<string> viewTypes)
        {
            logger.Warning("Session load refused: loading SQL Race sessions into sets is not available in this build.");
            return false;
        }

        public bool QueueSessionUnloadRequest(ISessionUnloadRequest sessionUnloadRequest)
        {
            logger.Warning("Session unload refused: no session can have been loaded in this build.");
            return false;
        }

        public void UnloadAllSessions()
        {
            List<CompositeSessionContainerController> current;
            lock (sync)
            {
                current = containers.ToList();
            }

            foreach (var container in current)
            {
                UnloadSessionsOf(container);
            }
        }

        public bool CanConnectToDatabase(string connectionString)
        {
            throw new NotSupportedException("Database sessions wait for issue [D].");
        }

        public void SessionReferenceCopy(string setName)
        {
            throw new NotSupportedException("Session references wait for session loading (issue [D]).");
        }

        public void SessionReferenceLoad(SessionReference sessionReference, CompositeSessionContainerIdentifier targetSetIdentifier)
        {
            throw new NotSupportedException("Session references wait for session loading (issue [D]).");
        }

        public void SetLoadedSessionIsOnTimeLine(ICompositeSessionContainerController compositeSessionContainerController)
        {
            throw new NotSupportedException("The timeline waits for session loading (issue [D]).");
        }

        public void ScheduleBackgroundWorkbookProcessing(Workbook workbook, IList<string> visibleParameters)
        {
            throw new NotSupportedException("Workbook processing waits for session loading (issue [D]).");
        }

        private void UnloadSessionsOf(CompositeSessionContainerController container)
        {
            foreach (var session in container.CompositeSessions)
            {
                CompositeSessionUnloading?.Invoke(this, new CompositeSessionControllerEventArgs(container, session));
                CompositeSessionUnloaded?.Invoke(this, new CompositeSessionRemovedEventArgs(container.InstanceIdentifier, session.InstanceIdentifier, session.Key));
                signalBus.Send(new SessionUnloaded(new SessionUnloadedData(session.Key)));
            }
        }
    }
}
