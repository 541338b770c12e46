/*
 * Factory contract that creates an auto-reset event adapter, with initialState choosing whether it
 * starts signaled.
 */
using PRIDETIX.SqlRace.Common.Adapters;

namespace PRIDETIX.SqlRace.Common
{
    internal interface IAutoResetEventAdapterFactory
    {
        IAutoResetEventAdapter Create(bool initialState);
    }
}
