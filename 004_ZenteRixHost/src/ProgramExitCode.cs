using System;

namespace ZenteRix.Host;

/// <summary>
/// Values are flags, so 1 and 2 can combine into 3; 128 leaves room for more flags below it.
/// </summary>
[Flags]
public enum ProgramExitCode
{
    Normal                   = 0,   // Normal execution
    BadArgument              = 1,   // Error encountered parsing arguments
    ErrorExecutingRequest    = 2,   // Error encountered during request processing
    Other                    = 128  // All others
}
