using System;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Toolbar;

namespace ZenteRix.Client.Presentation.Toolbar
{
    /// <summary>
    /// One toolbar button, fixed at construction. Text is the relativeCommandText given to
    /// ToolbarRegistry.
    /// </summary>
    public sealed class ToolbarItemViewModel : IToolbarItemViewModel
    {
        public ToolbarItemViewModel(Guid identifier, ICommand command, Uri smallIcon, string text, string toolTip)
        {
            Identifier = identifier;
            Command = command;
            SmallIcon = smallIcon;
            Text = text;
            ToolTip = toolTip;
        }

        public Guid Identifier { get; }

        public ICommand Command { get; }

        public Uri SmallIcon { get; }

        public string Text { get; }

        public string ToolTip { get; }
    }
}
