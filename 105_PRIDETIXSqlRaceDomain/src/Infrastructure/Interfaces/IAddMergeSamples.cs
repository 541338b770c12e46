/*
 * Takes samples one at a time as timestamp, value and SELNEVO.Core status (through the alias).
 */
using PRIDETIX.SqlRace.Domain.Enumerators;
using DataStatusType = SELNEVO.Core.DataStatusType;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IAddMergeSamples
    {
        void AddSample(long timestamp, double value, DataStatusType status);
    }
}
