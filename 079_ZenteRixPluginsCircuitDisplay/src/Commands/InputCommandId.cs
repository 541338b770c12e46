/*
 * Holds one fixed, read-only GUID, GenerateCircuitInstance, among the input command identifiers.
 */
using System;

namespace ZenteRix.Plugins.CircuitDisplay.Commands
{
    internal static class InputCommandId
    {
        public static readonly Guid GenerateCircuitInstance = new Guid("D9D32DC2-DD15-4137-8567-0CCFE20A5032");
    }
}
