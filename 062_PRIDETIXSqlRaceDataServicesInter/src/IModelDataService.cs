using Domain = PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

/// <summary>
/// IModelDataService exposed model specific functionality to IDataService interface.
/// </summary>
public interface IModelDataService : IDataService
{
    /// <summary>
    /// Process to run extracted models.
    /// </summary>
    public void RunModel(Domain.Session session, IModelMetadata model);

    /// <summary>
    /// Creates a new parameter data access instance to monitor for new transform output.
    /// modelArgs should be null of model has no arguments.
    /// </summary>
    public Domain.ParameterDataAccessBase CreatePda(Domain.Session? session,
                                                    ParameterSummary outputParameterSummary,
                                                    IModelMetadata model,
                                                    double[]? modelArgs);
}
