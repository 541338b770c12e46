/*
 * Disposable tracker that refreshes the dependencies for one function parameter id.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface ISessionFunctionsDependencyTracker : IDisposable
    {
        void RefreshDependenciesFor(string functionParameterId);
    }
}
