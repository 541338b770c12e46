using System;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// Whether a group of parameters (functions, slow-row parameters) is to be shown changed.
    /// </summary>
    public sealed class ShowParameterGroupEventArgs : EventArgs
    {
        public ShowParameterGroupEventArgs(bool showParameterGroup)
        {
            ShowParameterGroup = showParameterGroup;
        }

        public bool ShowParameterGroup { get; }
    }
}
