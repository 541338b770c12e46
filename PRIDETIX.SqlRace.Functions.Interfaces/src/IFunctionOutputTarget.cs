using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Functions.Interfaces;

/// <summary>
/// Where a function's outputs are written: a keyed target with its connection string and the
/// output parameters it receives.
/// </summary>
public interface IFunctionOutputTarget
{
    Guid Key { get; }
    string ConnectionString { get; }
    string Identifier { get; }
    OutputType Type { get; }
    List<IFunctionOutput> OutputParameters { get; set; }
}
