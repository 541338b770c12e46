/*
 * Wraps a Matlab engine: directory changes, calling functions by name, and workspace data
 * exchange.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

internal interface IMatlabApp
{
    void ChangeDirectory(string path);

    object EvaluateFunction(string functionName);

    double[,] GetBaseWorkspaceDoubleMatrix(string parameterName);

    void PutWorkspaceData(string parameterName, object data);
}
