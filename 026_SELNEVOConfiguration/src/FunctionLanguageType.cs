namespace SELNEVO.Configuration
{
    /// <summary>
    /// Defines the different language types that a function can be implemented in.
    /// </summary>
    public enum FunctionLanguageType
    {
        /// <summary>
        /// Defines the SFDL language that the ASIST ground software implements.
        /// </summary>
        Sfdl,

        /// <summary>
        /// Defines the FDL# language that ASIST is currently developing to replace SFDL.
        /// </summary>
        FdlSharp,

        /// <summary>
        /// Defines the FDL# language that ASIST is currently developing to replace SFDL,
        /// except this one is intended to be an interpreted script with a dynamically typed
        /// variable set.
        /// </summary>
        FdlSharpScript,

        /// <summary>
        /// Defines a language that can be run with the .NET Core CSharpScript compiler, with a
        /// statically typed variable set based on the measurement.csx definition provided with
        /// the code.
        /// </summary>
        CSharp
    }
}
