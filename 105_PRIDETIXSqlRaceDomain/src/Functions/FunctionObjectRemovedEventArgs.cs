using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a built function object is removed.
    /// </summary>
    internal sealed class FunctionObjectRemovedEventArgs : EventArgs
    {
        public FunctionObjectRemovedEventArgs(IFunctionObject functionObject)
        {
            FunctionObject = functionObject;
        }

        public IFunctionObject FunctionObject { get; }
    }
}
