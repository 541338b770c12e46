/*
 * Produces a list of external model metadata, each exposing Execute.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelsExtractor
{
    List<IExternalModelMetadata> ExtractModels();
}
