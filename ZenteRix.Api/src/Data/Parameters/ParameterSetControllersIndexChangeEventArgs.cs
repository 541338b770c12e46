using System;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// The display order of parameter set controllers changed from an index on.
    /// </summary>
    public sealed class ParameterSetControllersIndexChangeEventArgs : EventArgs
    {
        public ParameterSetControllersIndexChangeEventArgs(int firstIndexChanged)
        {
            FirstIndexChanged = firstIndexChanged;
        }

        public int FirstIndexChanged { get; }
    }
}
