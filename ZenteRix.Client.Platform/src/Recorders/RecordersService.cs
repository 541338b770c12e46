using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Client.Platform.Recorders
{
    /// <summary>
    /// <see cref="IRecordersService"/>: the recorder types the plug-ins register (one controller each, a type
    /// registered once) and their recorders, which join the controller of their type when a
    /// <see cref="RecorderAdded"/> signal announces them and leave it on <see cref="RecorderRemoved"/>.
    /// </summary>
    public sealed class RecordersService : IRecordersService, IDisposable
    {
        private readonly List<RecorderTypeController> typeControllers = new List<RecorderTypeController>();
        private readonly ILogger logger;
        private readonly ILifetimeScope lifetimeScope;
        private readonly IDisposable addedSubscription;
        private readonly IDisposable removedSubscription;

        public RecordersService(ISignalBus signalBus, ILogger logger, ILifetimeScope lifetimeScope)
        {
            this.logger = logger;
            this.lifetimeScope = lifetimeScope;
            addedSubscription = signalBus.Subscribe<RecorderAdded>(OnRecorderAdded);
            removedSubscription = signalBus.Subscribe<RecorderRemoved>(OnRecorderRemoved);
        }

        public IEnumerable<IRecorderTypeController> RecorderTypeControllers
        {
            get
            {
                lock (typeControllers)
                {
                    return typeControllers.ToList();
                }
            }
        }

        public void Register<TRecorder>(Guid uniqueId, string name) where TRecorder : IRecorder
        {
            lock (typeControllers)
            {
                if (typeControllers.Any(c => c.Id == uniqueId))
                {
                    throw new InvalidOperationException($"A recorder type is already registered under {uniqueId}.");
                }

                typeControllers.Add(new RecorderTypeController(uniqueId, name, typeof(TRecorder)));
            }
        }

        /// <summary>
        /// The program keeps the recorders the user makes on this machine.
        /// </summary>
        public PersistenceLevel PersistenceLevel { get; } = PersistenceLevel.Local;

        /// <summary>
        /// Builds a recorder of the type's class, its constructor's services taken from the container.
        /// </summary>
        public IRecorder CreateRecorder(Guid recorderTypeId)
        {
            var typeController = RecorderTypeControllers.OfType<RecorderTypeController>().FirstOrDefault(c => c.Id == recorderTypeId);
            if (typeController == null)
            {
                return null;
            }

            var recorderScope = lifetimeScope.BeginLifetimeScope(builder => builder.RegisterType(typeController.RecorderType).ExternallyOwned());
            return (IRecorder)recorderScope.Resolve(typeController.RecorderType);
        }

        public void Dispose()
        {
            addedSubscription.Dispose();
            removedSubscription.Dispose();
        }

        private void OnRecorderAdded(RecorderAdded signal)
        {
            var typeController = signal.RecorderTypeController as RecorderTypeController
                ?? RecorderTypeControllers.OfType<RecorderTypeController>().FirstOrDefault(c => c.IsTypeOf(signal.Recorder));
            if (typeController == null)
            {
                logger.Warning($"Recorder {signal.Recorder.Name} is of no registered recorder type.");
                return;
            }

            typeController.Add(signal.Recorder);
        }

        private void OnRecorderRemoved(RecorderRemoved signal)
        {
            foreach (var typeController in RecorderTypeControllers.OfType<RecorderTypeController>())
            {
                typeController.Remove(signal.Recorder);
            }
        }
    }
}
