/*
 * A disposable timing result that reports elapsed time as a double.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface ITimingResult : IDisposable
    {
        double Elapsed { get; }
    }
}
