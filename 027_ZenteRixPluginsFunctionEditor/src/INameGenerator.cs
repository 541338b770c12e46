/*
 * Produces a new name from a root that passes a caller's predicate.
 */
using System;

namespace ZenteRix.Plugins.FunctionEditor
{
    internal interface INameGenerator
    {
        string GenerateNewName(string nameRoot,
                               Func<string, bool> validateNewName);
    }
}
