using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Client.Platform.Recorders
{
    /// <summary>
    /// A registered recorder type (its identifier, name and class) and the recorders of that type the program holds.
    /// </summary>
    public sealed class RecorderTypeController : IRecorderTypeController
    {
        private readonly List<IRecorder> recorders = new List<IRecorder>();
        private readonly Type recorderType;
        private readonly ISignalBus signalBus;

        public RecorderTypeController(Guid id, string name, Type recorderType, ISignalBus signalBus)
        {
            this.signalBus = signalBus;
            Id = id;
            Name = name;
            this.recorderType = recorderType;
        }

        public Guid Id { get; }

        /// <summary>
        /// The class of the type's recorders.
        /// </summary>
        public Type RecorderType => recorderType;

        public string Name { get; }

        public IEnumerable<IRecorder> Recorders
        {
            get
            {
                lock (recorders)
                {
                    return recorders.ToList();
                }
            }
        }

        /// <summary>
        /// Whether the recorder is of this type: registered under its identifier, or of its class.
        /// </summary>
        public bool IsTypeOf(IRecorder recorder)
        {
            return string.Equals(recorder.RegistrationId, Id.ToString(), StringComparison.OrdinalIgnoreCase) || recorderType.IsInstanceOfType(recorder);
        }

        /// <summary>
        /// Holds the recorder and announces it with <see cref="RecorderAdded"/> (once: a recorder held already is not
        /// added again).
        /// </summary>
        public void Add(IRecorder recorder)
        {
            lock (recorders)
            {
                if (recorders.Contains(recorder))
                {
                    return;
                }

                recorders.Add(recorder);
            }

            signalBus.Send(new RecorderAdded(this, recorder));
        }

        public bool Remove(IRecorder recorder)
        {
            lock (recorders)
            {
                return recorders.Remove(recorder);
            }
        }
    }
}
