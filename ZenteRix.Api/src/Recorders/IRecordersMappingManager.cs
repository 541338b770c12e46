using System;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Recorders
{
    public interface IRecordersMappingManager
    {
        IEnumerable<IRecorderMappingItem> GetMappings();

        /// <summary>
        /// The mappings of the recorder.
        /// </summary>
        IEnumerable<IRecorderMappingItem> GetMappings(Guid recorderId);

        /// <summary>
        /// Removes all the recorder's mappings.
        /// </summary>
        void DeleteMappings(Guid recorderId);

        /// <summary>
        /// Maps the model's recorder to the set.
        /// </summary>
        void AddMapping(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, RecorderMappingModel model);

        void UpdateMode(RecorderMappingModel model, RecorderMode mode);

        void UpdatePromoteToPrimary(RecorderMappingModel model, bool promoteToPrimary);

        void UpdateRecorderColor(RecorderMappingModel model, AtlasColor recorderColor);

        /// <summary>
        /// Moves the mapping to the set's composite session with the identifier.
        /// </summary>
        void UpdateCompositeSession(RecorderMappingModel model, CompositeSessionIdentifier instanceIdentifier);

        void DeleteMapping(RecorderMappingModel model);

        /// <summary>
        /// Puts the new model in the old one's place.
        /// </summary>
        void ReplaceMapping(RecorderMappingModel oldModel, RecorderMappingModel newModel);
    }
}
