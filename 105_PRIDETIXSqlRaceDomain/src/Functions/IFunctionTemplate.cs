/*
 * Computes a single double from an array of input values.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionTemplate
    {
        double GetValue(double[] dataValues);
    }
}
