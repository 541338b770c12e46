using System;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// The stored settings of a parameter on a display (its named values).
    /// </summary>
    public sealed class ParameterModel : ModelBase
    {
        /// <summary>
        /// Whether the parameter belongs to a session of a compare set (not to the primary session).
        /// </summary>
        public bool IsCompareSetParameter { get; set; }

        /// <summary>
        /// The identifier of the parameter whose properties the model holds (as named values by property name).
        /// </summary>
        public string MappedIdentifier { get; set; }

        /// <summary>
        /// The identifier of the parameter the model was made for.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The model's identity.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();
    }
}
