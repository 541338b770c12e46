using System;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Raised when a program's settings or input break one of its rules, as opposed to a fault in
    /// the program.
    /// </summary>
    public class BusinessException : Exception
    {
        public BusinessException(string message)
            : base(message)
        {
        }
    }
}
