/*
 * Signal whose payload is a details object describing a tool window: identifier, view, view type
 * name and title. The details class itself derives from the non-generic signal base.
 */
using System;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.FunctionEditor.Signal
{
    internal sealed class ShowFunctionEditorToolWindow : SignalBase<ShowFunctionEditorToolWindowDetails>
    {
        public ShowFunctionEditorToolWindow(ShowFunctionEditorToolWindowDetails data)
            : base(data)
        {
        }
    }

    internal class ShowFunctionEditorToolWindowDetails : SignalBase
    {
        /// <summary>
        /// Stores each argument unchecked; all four properties stay settable afterwards.
        /// </summary>
        public ShowFunctionEditorToolWindowDetails(Guid identifier, IView view, string viewTypeName, string title)
        {
            Identifier = identifier;
            View = view;
            ViewTypeName = viewTypeName;
            Title = title;
        }

        public Guid Identifier { get; set; }
        public string Title { get; set; }
        public IView View { get; set; }
        public string ViewTypeName { get; set; }
    }
}
