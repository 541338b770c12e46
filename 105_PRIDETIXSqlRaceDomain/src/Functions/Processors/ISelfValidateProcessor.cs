/*
 * A processor that checks its argument strings and exposes an ErrorMessage.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors;

internal interface ISelfValidateProcessor : IProcessor
{
    void Validate(IEnumerable<string> arguments);

    string ErrorMessage { get; }
}
