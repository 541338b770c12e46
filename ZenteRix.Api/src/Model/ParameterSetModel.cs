using System.Collections.Generic;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// The saved settings of a parameter of a display, held as named values.
    /// </summary>
    public sealed class ParameterSetModel : ModelBase
    {
        /// <summary>
        /// The identifier of the parameter the set shows.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The parameter's name and application group (the parts of <see cref="Identifier"/>).
        /// </summary>
        public string Name { get; set; }

        public string ApplicationName { get; set; }

        /// <summary>
        /// The models of the set's parameters (one a session of the set).
        /// </summary>
        public List<ParameterModel> Parameters { get; set; } = new List<ParameterModel>();

        /// <summary>
        /// A copy with the same identifier, parent and stored values.
        /// </summary>
        public ParameterSetModel Clone()
        {
            var clone = new ParameterSetModel { Identifier = Identifier, ParentIdentity = ParentIdentity };
            CopyValuesTo(clone);
            return clone;
        }
    }
}
