using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a built function object is added.
    /// </summary>
    internal sealed class FunctionObjectAddedEventArgs : EventArgs
    {
        public FunctionObjectAddedEventArgs(IFunctionObject functionObject)
        {
            FunctionObject = functionObject;
        }

        public IFunctionObject FunctionObject { get; }
    }
}
