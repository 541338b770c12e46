/*
 * Identifies the .NET function implementation by a fixed id and a name.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNet
{
    public static class DotNetFunctionConstants
    {
        public static readonly Guid UniqueId = new Guid("{B5EA8B7F-7025-441C-A94E-44EC59AA8DE2}");

        internal const string Name = "DotNet";
    }
}
