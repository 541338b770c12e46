/*
 * Creates an IProcessor from a Guid unique id.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IProcessorFactory
    {
        IProcessor Create(Guid uniqueId);
    }
}
