/*
 * Plain WPF mouse state that adds nothing to the shared base.
 */
using System.Windows.Input;
using ZenteRix.Graphics.Api.Interfaces;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal sealed class WpfMouseEvent : WpfMouseEventBase
    {
        public WpfMouseEvent(System.Windows.IInputElement element, MouseEventArgs args) : base(element, args)
        {
        }
    }
}
