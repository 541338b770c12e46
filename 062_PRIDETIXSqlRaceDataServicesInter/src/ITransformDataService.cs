using Domain = PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

/// <summary>
/// ITransformDataService exposed transform specific functionality to the DataService
/// interface.
/// </summary>
public interface ITransformDataService : IDataService
{
    /// <summary>
    /// Creates a new parameter data access instance to monitor for new transform output.
    /// transformArgs should be null of transform has no arguments.
    /// </summary>
    public Domain.ParameterDataAccessBase CreatePda(Domain.Session session,
                                                    Domain.Parameter sourceParameter,
                                                    ParameterSummary outputParameterSummary,
                                                    ITransformMetadata transform,
                                                    double[]? transformArgs);
}
