/*
 * WPF button state: the changed button is mapped through the factory, with unknown buttons
 * becoming Left, and the click count is copied from the event.
 */
using System.Windows;
using System.Windows.Input;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal sealed class WpfMouseButtonEvent : WpfMouseEventBase, IGraphicsMouseButtonEventState
    {
        public WpfMouseButtonEvent(IInputElement element, MouseButtonEventArgs args) : base(element, args)
        {
            ChangedButton = MouseEventStateFactory.ToMouseButton(args.ChangedButton);
            ClickCount = args.ClickCount;
        }

        public GraphicsMouseButton ChangedButton { get; }

        public int ClickCount { get; }
    }
}
