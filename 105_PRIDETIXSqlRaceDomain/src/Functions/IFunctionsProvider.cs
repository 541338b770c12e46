/*
 * Exposes the current function objects and raises events as function objects are added, removed or
 * replaced.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionsProvider
    {
        event EventHandler<FunctionObjectAddedEventArgs> FunctionAdded;
        event EventHandler<FunctionObjectRemovedEventArgs> FunctionRemoved;
        event EventHandler<FunctionObjectReplacedEventArgs> FunctionReplaced;

        IReadOnlyList<IFunctionObject> Functions { get; }
    }
}
