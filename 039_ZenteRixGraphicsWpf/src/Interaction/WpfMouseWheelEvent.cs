/*
 * WPF wheel state that adds the event's raw wheel delta to the shared mouse state.
 */
using System.Windows;
using System.Windows.Input;
using ZenteRix.Graphics.Api.Interfaces;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal sealed class WpfMouseWheelEvent : WpfMouseEventBase, IGraphicsMouseWheelEventState
    {
        public WpfMouseWheelEvent(IInputElement element, MouseWheelEventArgs args) : base(element, args)
        {
            Delta = args.Delta;
        }

        public int Delta { get; }
    }
}
