namespace PRIDETIX.SqlRace.Domain.Functions.Matlab
{
    /// <summary>
    /// Builds functions implemented by a MATLAB script file.
    /// </summary>
    internal interface IMatlabFunctionBuilder : IFunctionBuilder
    {
    }
}
