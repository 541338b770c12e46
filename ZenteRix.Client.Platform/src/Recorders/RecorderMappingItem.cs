using System;
using System.Linq;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Client.Platform.Recorders
{
    /// <summary>
    /// A mapping as <see cref="RecordersMappingManager"/> holds it: the set it belongs to and its model; its recorder is the
    /// one of the model's recorder id among the recorders the recorders service holds (none once that recorder is removed).
    /// </summary>
    public sealed class RecorderMappingItem : IRecorderMappingItem
    {
        private readonly IRecordersService recordersService;

        public RecorderMappingItem(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, RecorderMappingModel model, IRecordersService recordersService)
        {
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            Model = model;
            this.recordersService = recordersService;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public RecorderMappingModel Model { get; }

        public Guid InstanceIdentifier => Model.InstanceIdentifier;

        public IRecorder Recorder => recordersService.RecorderTypeControllers.SelectMany(c => c.Recorders).FirstOrDefault(r => r.InstanceIdentifier == RecorderId);

        public Guid RecorderId => Model.RecorderId;

        public Guid CompositeSessionContainerId => CompositeSessionContainerIdentifier;

        public Guid CompositeSessionId => Model.CompositeSessionIdentifier;
    }
}
