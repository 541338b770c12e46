using System;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// How a function is implemented (its kind decides what it holds: FDL code, ...).
    /// </summary>
    public interface IFunctionImplementationDefinition
    {
        /// <summary>
        /// The implementation type (see <see cref="IFunctionConstants"/>).
        /// </summary>
        Guid ImplementationId { get; }
    }
}
