/*
 * Abstracts how an Action<int> is executed for a given count.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using System;

namespace PRIDETIX.SqlRace.Domain
{
    public interface ICompositePdaExecutionService
    {
        void Execute(Action<int> pdaAction, int count);
    }
}
