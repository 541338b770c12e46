namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Compiles the generated source of a virtual parameter into the function that computes it.
    /// </summary>
    internal sealed class CSharpVirtualParameterCompilerService
    {
        private readonly IVirtualParameterCompiler compiler = new CSharpVirtualParameterCompiler();

        /// <summary>
        /// Throws VirtualParameterException when the source does not compile.
        /// </summary>
        public IVirtualTemplate Compile(string functionText)
        {
            return compiler.GetExecutingFunction(functionText);
        }
    }
}
