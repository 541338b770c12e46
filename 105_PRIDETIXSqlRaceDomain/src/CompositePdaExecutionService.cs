using System;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Runs the action of each session of a composite data access (index 0 to count - 1) in
    /// parallel, and returns when all have run.
    /// </summary>
    public class CompositePdaExecutionService : ICompositePdaExecutionService
    {
        public void Execute(Action<int> pdaAction, int count)
        {
            Parallel.For(0, count, pdaAction);
        }
    }
}
