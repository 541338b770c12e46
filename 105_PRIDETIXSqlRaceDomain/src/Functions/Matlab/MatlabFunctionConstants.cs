/*
 * Names the MATLAB implementation and gives the ID that validation matches against.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

public static class MatlabFunctionConstants
{
    internal const string Name = "MATLAB";
    public static readonly Guid UniqueId = new Guid("{7E1CCC91-8BFB-4E38-94BD-2EA49A605CE0}");
}
