/*
 * Identifies the C# function implementation by a fixed id and a display name.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.CSharp
{
    public static class CSharpFunctionConstants
    {
        public static readonly Guid UniqueId = new Guid("{01ce0640-b765-4c43-a2b5-25144afc9fbf}");

        internal const string Name = "C#";
    }
}
