/*
 * Creates IMatlabApp instances through a single Create method.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

internal interface IMatlabAppFactory
{
    IMatlabApp Create();
}
