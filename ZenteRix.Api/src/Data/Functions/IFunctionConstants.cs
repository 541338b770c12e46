using System;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The fixed identities the function definitions use.
    /// </summary>
    public interface IFunctionConstants
    {
        /// <summary>
        /// The implementation type of functions written in FDL.
        /// </summary>
        Guid FdlUniqueId { get; }

        /// <summary>
        /// The implementation type of functions given as a .NET object (<see cref="IDotNetFunction"/>).
        /// </summary>
        Guid DotNetUniqueId { get; }

        /// <summary>
        /// The application group function output parameters go in.
        /// </summary>
        string FunctionsApplication { get; }
    }
}
