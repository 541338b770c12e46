using System;
using System.Windows.Input;

namespace ZenteRix.Api.Status
{
    /// <summary>
    /// A message for the status bar: its text, state, time, and a command the user may run from it.
    /// </summary>
    public interface IStatusMessageDetails
    {
        string Text { get; }

        StatusMessageState State { get; }

        DateTime StatusDateTime { get; }

        ICommand Command { get; }
    }
}
