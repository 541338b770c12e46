/*
 * Contract with a single Start method that takes the action to run.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal interface IBackgroundTimedAction
    {
        void Start(Action action);
    }
}
