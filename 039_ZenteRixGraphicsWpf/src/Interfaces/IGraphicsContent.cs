/*
 * Exposes the dependency property identifiers that a graphics content host uses for its debug
 * info, drag, cursor, interaction, active, renderer and debug-display settings, along with a
 * native window handle.
 */
using System;
using System.Windows;



namespace ZenteRix.Graphics.Wpf.Interfaces
{
    internal interface IGraphicsContent
    {
        DependencyProperty DebugInfoProperty { get; }

        DependencyProperty DragIdentifierProperty { get; }

        DependencyProperty GraphicsCursorProperty { get; }

        DependencyProperty InteractionProperty { get; }

        DependencyProperty IsActiveProperty { get; }

        DependencyProperty RendererProperty { get; }

        DependencyProperty ShowDebugInfoProperty { get; }

        IntPtr WindowHandle { get; }
    }
}
