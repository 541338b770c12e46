/*
 * Extends the public function parameter with internal members: a removal-from-session event, its
 * channels, function object, instance identifier and output parameter id.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface IFunctionParameterInternal : IFunctionParameter
    {
        event EventHandler<RemovedFromSessionEventArgs> RemovedFromSession;

        IReadOnlyList<IChannel> Channels { get; }

        IFunctionObject Function { get; }

        Guid FunctionInstanceIdentifier { get; }

        string OutputParameterId { get; }
    }
}
