using CDSimClient.Interop.Geometry;
using CDSimClient.Interop.Interfaces;

using ZenteRix.Api.Core.System;

using System.Drawing;

namespace CDSimClient.Interop.Pcu;

/// <summary>
/// Lays out the dash in the client window and draws what the simulator frame does not hold: the
/// shift lights above the frame and error messages. The dash keeps the simulated screen's
/// proportions, scaled to fit the client and placed there by the alignment.
/// </summary>
internal sealed class PcuAdditionalGraphics : DisposableBase, IPcuAdditionalGraphics
{
    // Proportions of the simulated dash screen.
    private const int ScreenAspectWidth = 800;
    private const int ScreenAspectHeight = 480;

    // One light a bit, from bit 0 at the left; each light sits in a square cell of the strip.
    private const int ShiftLightCount = 15;
    private const int ShiftLightsPerColour = ShiftLightCount / 3;
    private const double ShiftLightDiameterOfCell = 0.8;

    private static readonly Color[] ShiftLightColours = [Color.LimeGreen, Color.Red, Color.DodgerBlue];

    private readonly Brush errorBackgroundBrush = new SolidBrush(Color.Black);
    private readonly Brush errorTextBrush = new SolidBrush(Color.White);
    private readonly Font errorFont = new Font(FontFamily.GenericSansSerif, 12f);
    private readonly StringFormat errorFormat = new StringFormat
    {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center
    };
    private readonly Brush unlitShiftLightBrush = new SolidBrush(Color.FromArgb(48, 48, 48));
    private readonly Brush[] litShiftLightBrushes = ShiftLightColours.Select(colour => (Brush)new SolidBrush(colour)).ToArray();

    public Rectangle Frame { get; private set; }

    public Rectangle Window { get; private set; }

    public void DrawErrorMessage(Graphics graphics, string errorMessage)
    {
        graphics.FillRectangle(errorBackgroundBrush, Window);
        graphics.DrawString(errorMessage, errorFont, errorTextBrush, Window, errorFormat);
    }

    /// <summary>
    /// Bit i of the value lights the i-th light from the left; the lights run green, red, blue in
    /// groups of five.
    /// </summary>
    public void DrawShiftLights(Graphics graphics, uint shiftLightsBitValue)
    {
        var strip = new Rectangle(Window.Left, Window.Top, Window.Width, Frame.Top - Window.Top);
        var middleY = strip.VerticalSide().Middle();
        var line = new Line(strip.Left, middleY, strip.Right, middleY);
        var diameter = (int)(Math.Min(strip.Height, strip.Width / ShiftLightCount) * ShiftLightDiameterOfCell);

        for (var i = 0; i < ShiftLightCount; i++)
        {
            var centre = line.PointOnLine((i + 0.5) / ShiftLightCount);
            var brush = (shiftLightsBitValue & (1u << i)) != 0
                ? litShiftLightBrushes[i / ShiftLightsPerColour]
                : unlitShiftLightBrush;
            graphics.FillEllipse(brush, centre.X - (diameter / 2), centre.Y - (diameter / 2), diameter, diameter);
        }
    }

    public bool UpdateExtents(Size newClientWindowSize,
                              HorizontalAlignment newHorizontalAlignment,
                              VerticalAlignment newVerticalAlignment,
                              bool drawShiftLights)
    {
        // With shift lights the dash is one strip of square cells taller than the screen.
        double dashWidth = ScreenAspectWidth;
        double stripHeight = drawShiftLights ? dashWidth / ShiftLightCount : 0;
        double dashHeight = ScreenAspectHeight + stripHeight;

        var scale = Math.Min(newClientWindowSize.Width / dashWidth, newClientWindowSize.Height / dashHeight);
        var width = Math.Max(0, (int)(dashWidth * scale));
        var height = Math.Max(0, (int)(dashHeight * scale));
        var client = new Rectangle(Point.Empty, newClientWindowSize);

        var left = newHorizontalAlignment switch
        {
            HorizontalAlignment.Left => client.Left,
            HorizontalAlignment.Right => client.Right - width,
            _ => client.HorizontalSide().Middle() - (width / 2)
        };
        var top = newVerticalAlignment switch
        {
            VerticalAlignment.Top => client.Top,
            VerticalAlignment.Bottom => client.Bottom - height,
            _ => client.VerticalSide().Middle() - (height / 2)
        };

        var newWindow = new Rectangle(left, top, width, height);
        var frameTop = top + (int)(stripHeight * scale);
        var newFrame = new Rectangle(left, frameTop, width, newWindow.Bottom - frameTop);

        // Turning the shift lights on or off moves the frame top, so it changes the layout too.
        var changed = newWindow != Window || newFrame != Frame;
        Window = newWindow;
        Frame = newFrame;
        return changed;
    }

    protected override void OnDisposeManagedResources()
    {
        errorBackgroundBrush.Dispose();
        errorTextBrush.Dispose();
        errorFont.Dispose();
        errorFormat.Dispose();
        unlitShiftLightBrush.Dispose();
        foreach (var brush in litShiftLightBrushes)
        {
            brush.Dispose();
        }
    }
}
