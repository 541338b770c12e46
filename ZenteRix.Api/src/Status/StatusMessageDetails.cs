using System;
using System.Windows.Input;

namespace ZenteRix.Api.Status
{
    public sealed class StatusMessageDetails : IStatusMessageDetails
    {
        public StatusMessageDetails(string text, StatusMessageState state, ICommand command = null)
        {
            Text = text;
            State = state;
            Command = command;
            // Stamped with local time when the message is constructed, not when it is shown. The
            // command is optional.
            StatusDateTime = DateTime.Now;
        }

        public string Text { get; }

        public StatusMessageState State { get; }

        public DateTime StatusDateTime { get; }

        public ICommand Command { get; }
    }
}
