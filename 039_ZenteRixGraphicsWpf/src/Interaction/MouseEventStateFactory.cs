/*
 * Builds the graphics API's mouse event states from WPF input events or from Windows Forms mouse
 * events, and converts each toolkit's button and button-state values into the API's own values.
 * The WPF overloads take the element that positions are measured against. The Windows Forms
 * overloads also take a pixels-per-DIP factor, which the state classes use to convert positions.
 * The Windows Forms button overload also takes the previous button state, so buttons that the
 * current event does not report can keep their last known state.
 */
using ZenteRix.Graphics.Api.Interfaces;



namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal static class MouseEventStateFactory
    {
        public static IGraphicsMouseButtonEventState CreateMouseButtonEventState(System.Windows.UIElement element, System.Windows.Input.MouseButtonEventArgs args)
        {
            return new WpfMouseButtonEvent(element, args);
        }

        /// <summary>
        /// prevState can be null, for example on the first button event; isMousePressed is true for
        /// a press and false for a release.
        /// </summary>
        public static IGraphicsMouseButtonEventState CreateMouseButtonEventState(double pixelsPerDip, System.Windows.Forms.Control control, System.Windows.Forms.MouseEventArgs args, bool isMousePressed, IGraphicsMouseButtonEventState prevState)
        {
            return new WindowsFormsMouseButtonEvent(pixelsPerDip, control, args, isMousePressed, prevState);
        }

        /// <summary>
        /// There are no event args here, so the state reads the current cursor position and leaves
        /// all three buttons at their default value.
        /// </summary>
        public static IGraphicsMouseEventState CreateMouseEnterLeaveEventState(double pixelsPerDip, System.Windows.Forms.Control control)
        {
            return new WindowsFormsMouseEvent(pixelsPerDip, control);
        }

        public static IGraphicsMouseEventState CreateMouseEventState(System.Windows.UIElement element, System.Windows.Input.MouseEventArgs args)
        {
            return new WpfMouseEvent(element, args);
        }

        public static IGraphicsMouseEventState CreateMouseEventState(double pixelsPerDip, System.Windows.Forms.Control control, System.Windows.Forms.MouseEventArgs args)
        {
            return new WindowsFormsMouseEvent(pixelsPerDip, control, args);
        }

        public static IGraphicsMouseWheelEventState CreateMouseWheelEventState(double pixelsPerDip, System.Windows.Forms.Control control, System.Windows.Forms.MouseEventArgs args)
        {
            return new WindowsFormsMouseWheelEvent(pixelsPerDip, control, args);
        }

        public static IGraphicsMouseWheelEventState CreateMouseWheelState(System.Windows.UIElement element, System.Windows.Input.MouseWheelEventArgs args)
        {
            return new WpfMouseWheelEvent(element, args);
        }

        public static ZenteRix.Graphics.Api.GraphicsMouseButton ToMouseButton(this System.Windows.Input.MouseButton button)
        {
            switch (button)
            {
                case System.Windows.Input.MouseButton.Left:
                    return ZenteRix.Graphics.Api.GraphicsMouseButton.Left;
                    
                case System.Windows.Input.MouseButton.Middle:
                    return ZenteRix.Graphics.Api.GraphicsMouseButton.Middle;

                case System.Windows.Input.MouseButton.Right:
                    return ZenteRix.Graphics.Api.GraphicsMouseButton.Right;

                case System.Windows.Input.MouseButton.XButton1:
                    return ZenteRix.Graphics.Api.GraphicsMouseButton.XButton1;

                case System.Windows.Input.MouseButton.XButton2:
                    return ZenteRix.Graphics.Api.GraphicsMouseButton.XButton2;

                // Any button without its own case falls back to Left, so callers cannot tell an
                // unknown button from a real left click.
                default:
                    return ZenteRix.Graphics.Api.GraphicsMouseButton.Left;
            }
        }

        public static ZenteRix.Graphics.Api.GraphicsMouseButtonState ToMouseButtonState(this System.Windows.Input.MouseButtonState state)
        {
            // Only Pressed and Released are ever returned; this mapping never yields None.
            return state == System.Windows.Input.MouseButtonState.Pressed ? ZenteRix.Graphics.Api.GraphicsMouseButtonState.Pressed : ZenteRix.Graphics.Api.GraphicsMouseButtonState.Released;
        }

        /// <summary>
        /// A button that is missing from the flags gives None; a reported button gives Pressed or
        /// Released, depending on isMousePressed. For example, flags Left|Right with requiredButton
        /// Right and isMousePressed false return Released, while requiredButton Middle returns
        /// None.
        /// </summary>
        public static ZenteRix.Graphics.Api.GraphicsMouseButtonState ToMouseButtonState(this System.Windows.Forms.MouseButtons button, System.Windows.Forms.MouseButtons requiredButton, bool isMousePressed)
        {
            return (button & requiredButton) == requiredButton
                ? isMousePressed ? ZenteRix.Graphics.Api.GraphicsMouseButtonState.Pressed : ZenteRix.Graphics.Api.GraphicsMouseButtonState.Released
                : ZenteRix.Graphics.Api.GraphicsMouseButtonState.None;
        }
    }
}
