using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Client.Platform.Recorders
{
    /// <summary>
    /// <see cref="IRecordersMappingManager"/>: the recorders mapped to composite sessions of the sets, one mapping a model
    /// (known by its instance identifier), in the order they were added; the manager holds the caller's model itself, so an update
    /// changes that model.
    /// </summary>
    public sealed class RecordersMappingManager : IRecordersMappingManager
    {
        private readonly List<RecorderMappingItem> mappings = new List<RecorderMappingItem>();
        private readonly IRecordersService recordersService;

        public RecordersMappingManager(IRecordersService recordersService)
        {
            this.recordersService = recordersService;
        }

        public IEnumerable<IRecorderMappingItem> GetMappings()
        {
            lock (mappings)
            {
                return mappings.ToList();
            }
        }

        public IEnumerable<IRecorderMappingItem> GetMappings(Guid recorderId)
        {
            return GetMappings().Where(m => m.RecorderId == recorderId).ToList();
        }

        public void DeleteMappings(Guid recorderId)
        {
            lock (mappings)
            {
                mappings.RemoveAll(m => m.RecorderId == recorderId);
            }
        }

        /// <summary>
        /// Maps the model's recorder to the set; a model already mapped stays as it is.
        /// </summary>
        public void AddMapping(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, RecorderMappingModel model)
        {
            lock (mappings)
            {
                if (IndexOf(model) < 0)
                {
                    mappings.Add(new RecorderMappingItem(compositeSessionContainerIdentifier, model, recordersService));
                }
            }
        }

        public void UpdateMode(RecorderMappingModel model, RecorderMode mode)
        {
            model.Mode = mode;
        }

        public void UpdatePromoteToPrimary(RecorderMappingModel model, bool promoteToPrimary)
        {
            model.PromoteToPrimary = promoteToPrimary;
        }

        public void UpdateRecorderColor(RecorderMappingModel model, AtlasColor recorderColor)
        {
            model.RecorderColor = recorderColor;
        }

        public void UpdateCompositeSession(RecorderMappingModel model, CompositeSessionIdentifier instanceIdentifier)
        {
            model.CompositeSessionIdentifier = instanceIdentifier.Value;
        }

        public void DeleteMapping(RecorderMappingModel model)
        {
            lock (mappings)
            {
                mappings.RemoveAll(m => m.InstanceIdentifier == model.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Puts the new model in the old one's place, in the old one's set; nothing when the old model is not mapped.
        /// </summary>
        public void ReplaceMapping(RecorderMappingModel oldModel, RecorderMappingModel newModel)
        {
            lock (mappings)
            {
                var index = IndexOf(oldModel);
                if (index >= 0)
                {
                    mappings[index] = new RecorderMappingItem(mappings[index].CompositeSessionContainerIdentifier, newModel, recordersService);
                }
            }
        }

        private int IndexOf(RecorderMappingModel model)
        {
            return mappings.FindIndex(m => m.InstanceIdentifier == model.InstanceIdentifier);
        }
    }
}
