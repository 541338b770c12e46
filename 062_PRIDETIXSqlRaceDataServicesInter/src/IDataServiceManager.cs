using System.Collections.Generic;
using Domain = PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

/// <summary>
/// The IDataServiceManager interface exposes functionality to allow transforms or
/// models to register themselves with their chosen data service and helper methods.
/// </summary>
public interface IDataServiceManager
{
    /// <summary>
    /// Registers the transform to be used by the ITransformDataService.
    /// </summary>
    public void RegisterService(ITransformDataService dataService, ITransformMetadata transform);

    /// <summary>
    /// Registers the model to be ran by the IModelDataService.
    /// </summary>
    public void RegisterService(IModelDataService dataService, IModelMetadata model);

    /// <summary>
    /// Registers an IDataService with the data service manager.
    /// </summary>
    public void RegisterService(IDataService dataService);

    /// <summary>
    /// Gets a list of transforms that have been registered.
    /// </summary>
    public IEnumerable<ITransformMetadata> GetTransforms();

    /// <summary>
    /// Gets a list of models that have been registered.
    /// </summary>
    public IEnumerable<IModelMetadata> GetModels();

    /// <summary>
    /// Gets a list of services that are loaded.
    /// </summary>
    public IEnumerable<IDataService> GetServices();

    /// <summary>
    /// Runs a model against a session using the model metadata and the first matching
    /// data service.
    /// </summary>
    public void RunModel(Domain.Session session, IModelMetadata model);

    /// <summary>
    /// Constructs the parameter identifier for a transform.
    /// </summary>
    public string ConstructParameterIdentifier(string sourceIdentifier, ITransformMetadata transform,
        double[] transformArgs);

    /// <summary>
    /// Constructs a parameter identifier for a model.
    /// </summary>
    public string ConstructParameterIdentifier(string modelOutputParameterIdentifier, IModelMetadata model,
        double[] modelArgs);
}
