/*
 * Rents and releases ParameterValues objects sized by a maximum length, optionally with supplied
 * timestamps, in plain or min-max form.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal interface IParameterValueObjectPool
    {
        void Release(ParameterValues parameterValues);
        ParameterValues Rent(int maxLength);
        ParameterValues Rent(long[] timeStamps, int maxLength);
        ParameterValues RentMinMax(int maxLength);
        ParameterValues RentMinMax(long[] timeStamps, int maxLength);
    }
}
