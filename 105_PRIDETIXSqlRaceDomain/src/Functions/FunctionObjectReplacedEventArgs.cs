using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a function object is rebuilt and replaces the one built before.
    /// </summary>
    internal sealed class FunctionObjectReplacedEventArgs : EventArgs
    {
        public FunctionObjectReplacedEventArgs(IFunctionObject oldFunctionObject, IFunctionObject newFunctionObject)
        {
            OldFunctionObject = oldFunctionObject;
            NewFunctionObject = newFunctionObject;
        }

        public IFunctionObject OldFunctionObject { get; }

        public IFunctionObject NewFunctionObject { get; }
    }
}
