/*
 * Assembly-internal contract that maps a timestamp and one data value to a double.
 */
namespace PRIDETIX.SqlRace.DataServices.Interfaces;

internal interface ITransformTemplate
{
    double GetValue(long timestamp, double dataValues);
}
