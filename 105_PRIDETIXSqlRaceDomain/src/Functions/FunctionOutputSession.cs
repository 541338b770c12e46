namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    ///     Represents a grouping descriptor of <see cref="ISession" /> objects originating from the execution of a function.
    /// </summary>
    public sealed class FunctionOutputSession
    {
        /// <summary>
        ///     The name of the function definition
        /// </summary>
        public const string FunctionDefinitionName = "FunctionDefinitionName";

        /// <summary>
        ///     The URN (unique resource name) of the function definition
        /// </summary>
        public const string FunctionDefinitionIdentifier = "FunctionDefinitionIdentifier";

        /// <summary>
        ///     The version of the function definition
        /// </summary>
        public const string FunctionDefinitionVersion = "FunctionDefinitionVersion";

        /// <summary>
        ///     The type of the function definition
        /// </summary>
        public const string FunctionDefinitionType = "FunctionDefinitionType";

        /// <summary>
        ///     The mode of the function definition
        /// </summary>
        public const string FunctionDefinitionMode = "FunctionDefinitionMode";

        /// <summary>
        ///     The description of the function definition
        /// </summary>
        public const string FunctionDefinitionDescription = "FunctionDefinitionDescription";

        /// <summary>
        ///     The hash code of the function definition
        /// </summary>
        public const string FunctionDefinitionHashCode = "FunctionDefinitionHashCode";

        /// <summary>
        ///     The frequency of the function definition
        /// </summary>
        public const string FunctionDefinitionFrequency = "FunctionDefinitionFrequency";

        /// <summary>
        ///     The format for the database representation of a numeric conversion function
        /// </summary>
        public const string FunctionParameterConversionNameFormat = "Conversion_{0}_{1}";

        /// <summary>
        ///     The application group of a function output parameter
        /// </summary>
        public const string FunctionParameterApplicationGroup = "FunctionParameters";

        /// <summary>
        ///     Function output session type
        /// </summary>
        public const string SessionType = "FunctionOutput";
    }
}
