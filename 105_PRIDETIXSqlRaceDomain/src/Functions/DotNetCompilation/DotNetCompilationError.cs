/*
 * Describes one compilation diagnostic as a function build error: source file, position,
 * diagnostic id and message.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    public sealed class DotNetCompilationError : IFunctionBuildError
    {
        public DotNetCompilationError()
        {
        }

        /// <summary>
        /// IsWarning is not set here, so errors built with this constructor report false.
        /// </summary>
        public DotNetCompilationError(string fileName, int line, int column, string errorNumber, string errorText)
        {
            this.FileName = fileName;
            this.Line = line;
            this.Column = column;
            this.ErrorNumber = errorNumber;
            this.ErrorText = errorText;
        }

        public int Column { get; set; }

        public string ErrorNumber { get; set; }

        public string ErrorText { get; set; }

        public string FileName { get; set; }

        public bool IsWarning { get; set; }

        public int Line { get; set; }
    }
}
