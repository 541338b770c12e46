/*
 * Contract wrapping an auto-reset wait handle: Set signals it, and WaitOne blocks up to a timeout
 * given as milliseconds or a TimeSpan.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Adapters
{
	internal interface IAutoResetEventAdapter
    {
        bool Set();
        bool WaitOne(int timeout);
		bool WaitOne(TimeSpan timeout);
    }
}
