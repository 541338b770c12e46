using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Toolbar
{
    /// <summary>
    /// A toolbar button.
    /// </summary>
    public interface IToolbarItemViewModel
    {
        Guid Identifier { get; }

        ICommand Command { get; }

        Uri SmallIcon { get; }

        string Text { get; }

        string ToolTip { get; }
    }
}
