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
    }
}
