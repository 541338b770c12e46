using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Graphics.Api;

/// <summary>
/// Immutable snapshot of the client area size, DPI ratio, font and host window. Instances compare
/// by value through Equals and the == and != operators.
/// </summary>
public sealed class ClientDetails : IEquatable<ClientDetails>
{
    /// <summary>
    /// All fields are default here, so pixel sizes are zero, IsValid is false and every conversion
    /// ratio is zero.
    /// </summary>
    public static ClientDetails Empty { get; } = new();

    #region Constants

    /// <summary>
    /// Scale factor between points and font size used by the RENVINIX framework.
    /// </summary>
    private const double PointSizeScaleFactor = 1.3333333333333333;

    #endregion

    #region Instance Variables

    /// <summary>
    /// The name of the primary font as provided by the client.
    /// </summary>
    private readonly string fontName;

    /// <summary>
    /// The size of the primary font as provided by the client.
    /// </summary>
    private readonly double fontSize;

    /// <summary>
    /// The height of the client area in DIPs.
    /// </summary>
    private readonly double height;

    /// <summary>
    /// The maximum valid pixel coordinate for the height axis.
    /// </summary>
    private readonly int maxPixelHeight;

    /// <summary>
    /// The maximum valid pixel coordinate for the width axis.
    /// </summary>
    private readonly int maxPixelWidth;

    /// <summary>
    /// The height of the client area in pixels.
    /// </summary>
    private readonly int pixelHeight;

    /// <summary>
    /// The pixel to DIP conversion ratio.
    /// </summary>
    private readonly double pixelsPerDip;

    /// <summary>
    /// The width of the client area in pixels.
    /// </summary>
    private readonly int pixelWidth;

    /// <summary>
    /// The width of the client area in DIPs.
    /// </summary>
    private readonly double width;

    /// <summary>
    /// The Win32 handle of the host window.
    /// </summary>
    private readonly nint windowHandle;

    /// <summary>
    /// The conversion ratio between WPF x-axis and pixels.
    /// </summary>
    private readonly double wpfXPerPixel;

    /// <summary>
    /// The conversion ratio between WPF y-axis and pixels.
    /// </summary>
    private readonly double wpfYPerPixel;

    #endregion

    #region Constructors

    /// <summary>
    /// Used only for Empty, which is why the derived ratios stay zero instead of being computed.
    /// </summary>
    private ClientDetails()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientDetails"/> class.
    /// </summary>
    public ClientDetails(ClientDetails copy)
    {
        // Copies every field, including the derived ratios, so nothing needs recomputing and a
        // copy of Empty stays empty.
        this.fontName = copy.fontName;
        this.fontSize = copy.fontSize;
        this.height = copy.height;
        this.maxPixelHeight = copy.maxPixelHeight;
        this.maxPixelWidth = copy.maxPixelWidth;
        this.pixelHeight = copy.pixelHeight;
        this.pixelsPerDip = copy.pixelsPerDip;
        this.pixelWidth = copy.pixelWidth;
        this.width = copy.width;
        this.windowHandle = copy.windowHandle;
        this.wpfXPerPixel = copy.wpfXPerPixel;
        this.wpfYPerPixel = copy.wpfYPerPixel;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientDetails"/> class.
    /// </summary>
    public ClientDetails(double width, double height, int pixelWidth, int pixelHeight, double pixelsPerDip,
        string fontName, double fontSize, nint windowHandle)
    {
        this.width = width;
        this.height = height;
        this.pixelWidth = pixelWidth;
        this.pixelHeight = pixelHeight;
        this.pixelsPerDip = pixelsPerDip;
        this.fontName = fontName;
        this.fontSize = fontSize;
        this.windowHandle = windowHandle;

        // Highest usable pixel index, so a width of 800 gives 799. A zero or negative width clamps
        // to 0 instead of -1.
        this.maxPixelWidth = Math.Max(0, pixelWidth - 1);
        this.maxPixelHeight = Math.Max(0, pixelHeight - 1);
        // DIPs per pixel, so 800 DIPs across 1000 pixels gives 0.8. A zero pixel width yields
        // infinity or NaN, so check IsValid before converting.
        this.wpfXPerPixel = width / pixelWidth;
        this.wpfYPerPixel = height / pixelHeight;
    }

    #endregion

    #region Properties

    public string FontName
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.fontName;
    }

    public double FontSize
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.fontSize;
    }

    public double Height
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.height;
    }

    /// <summary>
    /// An instance is usable only when both pixel dimensions are positive. Empty and zero-sized
    /// clients fail this check.
    /// </summary>
    public bool IsValid => this is { PixelWidth: > 0, PixelHeight: > 0 };

    public int MaxPixelHeight
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.maxPixelHeight;
    }

    public int MaxPixelWidth
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.maxPixelWidth;
    }

    public int PixelHeight
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.pixelHeight;
    }

    public double PixelsPerDip
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.pixelsPerDip;
    }

    public int PixelWidth
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.pixelWidth;
    }

    public double Width
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.width;
    }

    public nint WindowHandle
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.windowHandle;
    }

    public double WpfXPerPixel
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.wpfXPerPixel;
    }

    public double WpfYPerPixel
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.wpfYPerPixel;
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    public bool Equals(ClientDetails? other)
    {
        if (other is null)
            return false;

        // The window handle and derived values are left out of the comparison, so the same layout
        // on a different window counts as equal. Doubles compare through Is rather than exact ==.
        return
            this.width.Is(other.width) &&
            this.height.Is(other.height) &&
            this.pixelWidth == other.pixelWidth &&
            this.pixelHeight == other.pixelHeight &&
            this.pixelsPerDip.Is(other.pixelsPerDip) &&
            this.fontName == other.fontName &&
            this.fontSize.Is(other.fontSize);
    }

    /// <summary>
    /// Returns a pixel X value within the bounds of the client area.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int ClampX(int pixelX)
    {
        // The lower bound is applied first and the upper bound last. With maxPixelWidth at 0,
        // every input maps to 0.
        return Math.Min(Math.Max(0, pixelX), this.maxPixelWidth);
    }

    /// <summary>
    /// Returns a pixel Y value within the bounds of the client area.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int ClampY(int pixelY)
    {
        return Math.Min(Math.Max(0, pixelY), this.maxPixelHeight);
    }

    /// <inheritdoc />
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override bool Equals(object? other)
    {
        return other is ClientDetails details && this.Equals(details);
    }

    /// <summary>
    /// Computes the font size based on the size in points
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double FontSizeFromPoints(double points)
    {
        // Multiplies points by 4/3, so 12 points gives a font size of 16.
        return points * PointSizeScaleFactor;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Uses the same fields as Equals, minus the handle, so equal instances hash alike. The XOR
        // lets matching values cancel out, for example when pixelWidth equals pixelHeight.
        return this.width.GetHashCode() ^ this.height.GetHashCode() ^ this.pixelWidth.GetHashCode() ^
               this.pixelHeight.GetHashCode() ^ this.pixelsPerDip.GetHashCode() ^ (this.fontName?.GetHashCode() ?? 0) ^
               this.fontSize.GetHashCode();
    }

    /// <summary>
    /// Equality
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(ClientDetails? left, ClientDetails? right)
    {
        // Handles the case where both sides are null, which would otherwise fall through to false.
        if (ReferenceEquals(left, right))
            return true;

        // A null left operand against a non-null right operand yields false.
        return left?.Equals(right) ?? false;
    }

    /// <summary>
    /// Inequality
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(ClientDetails? left, ClientDetails? right)
    {
        if (ReferenceEquals(left, right))
            return false;

        // Parsed as (!left?.Equals(right)) ?? true, so a null left operand against a non-null
        // right operand yields true.
        return !left?.Equals(right) ?? true;
    }

    /// <summary>
    /// Converts a pixel point based on its normalized parameter
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsPoint PixelPointByParameters(double x, double y) =>
        new(ClampX((int)(this.PixelWidth * x)), ClampY((int)(this.PixelHeight * y)));

    /// <summary>
    /// Computes points from font size.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double PointsFromFontSize(double fontSize)
    {
        // Inverse of FontSizeFromPoints, so a font size of 16 gives 12 points.
        return fontSize / PointSizeScaleFactor;
    }

    /// <summary>
    /// Converts a first quadrant point to a pixel point.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsPoint ToPixelPoint(double x, double y) =>
        new((int)Math.Ceiling(x / this.wpfXPerPixel), (int)Math.Ceiling(y / this.wpfYPerPixel));

    /// <summary>
    /// Converts a DIP point to a pixel point.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsPoint ToPixelPoint(Point point) =>
        new((int)Math.Ceiling(point.X / this.wpfXPerPixel), (int)Math.Ceiling(point.Y / this.wpfYPerPixel));

    /// <summary>
    /// Position and size both round up on their own, so the far edge can move by one pixel compared
    /// with converting both corners.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsRectangle ToPixelRectangle(double x, double y, double w, double h)
    {
        return new GraphicsRectangle(
            new GraphicsPoint((int)Math.Ceiling(x / this.wpfXPerPixel), (int)Math.Ceiling(y / this.wpfYPerPixel)),
            new GraphicsSize((int)Math.Ceiling(w / this.wpfXPerPixel), (int)Math.Ceiling(h / this.wpfYPerPixel)));
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsRectangle ToPixelRectangle(Rect rect) =>
        new(new GraphicsPoint((int)Math.Ceiling(rect.X / this.wpfXPerPixel), (int)Math.Ceiling(rect.Y / this.wpfYPerPixel)),
            new GraphicsSize((int)Math.Ceiling(rect.Width / this.wpfXPerPixel), (int)Math.Ceiling(rect.Height / this.wpfYPerPixel)));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsSize ToPixelSizes(double w, double h)
    {
        return new GraphicsSize((int)Math.Ceiling(w / this.wpfXPerPixel), (int)Math.Ceiling(h / this.wpfYPerPixel));
    }

    /// <summary>
    /// Converts formatted text size into pixels.
    ///
    /// Note, MeasureString does not result in clean results. This method helps eliminate rounding issues you can encounter DPI scaling.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsSize ToPixelSizes(FormattedText textExtents) =>
        new((int)Math.Ceiling(textExtents.Width / this.wpfXPerPixel), (int)Math.Ceiling(textExtents.Height / this.wpfYPerPixel));

    /// <summary>
    /// This method returns a width/height size that equates to the DPI scaling applied to a particular size.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GraphicsSize ToPixelSizesAdjustedForDpi(int pixel)
    {
        // Scales by the raw DPI ratio instead of the client-area ratio, so 10 at 1.25 gives 13 for
        // both width and height.
        return new GraphicsSize((int)Math.Ceiling(pixel * this.pixelsPerDip),
            (int)Math.Ceiling(pixel * this.pixelsPerDip));
    }

    /// <summary>
    /// Converts a first quadrant x-axis point to a pixel point.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int ToPixelX(double x) => (int)Math.Ceiling(x / this.wpfXPerPixel);

    /// <summary>
    /// Converts a first quadrant y-axis point to a pixel point.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int ToPixelY(double y) => (int)Math.Ceiling(y / this.wpfYPerPixel);

    /// <summary>
    /// Converts a point along the first quadrant to WPF points.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Point ToWpfPoint(int x, int y) => new(x * this.wpfXPerPixel, y * this.wpfYPerPixel);

    /// <summary>
    /// Converts a point along the first quadrant to WPF points.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Point ToWpfPoint(GraphicsPoint point) => new(point.X * this.wpfXPerPixel, point.Y * this.wpfYPerPixel);

    /// <summary>
    /// Converts a rectangle along the first quadrant to WPF points.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Rect ToWpfRectangle(int x, int y, int w, int h) =>
        new(new Point(x * this.wpfXPerPixel, y * this.wpfYPerPixel),
            new Size(Math.Abs(w * this.wpfXPerPixel), Math.Abs(h * this.wpfYPerPixel)));

    /// <summary>
    /// Converts a rectangle along the first quadrant to WPF points.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Rect ToWpfRectangle(GraphicsRectangle rectangle) =>
        new(new Point(rectangle.X * this.wpfXPerPixel, rectangle.Y * this.wpfYPerPixel),
            new Size(Math.Abs(rectangle.Width * this.wpfXPerPixel), Math.Abs(rectangle.Height * this.wpfYPerPixel)));

    /// <summary>
    /// This method returns a width/height size that equates to the DPI scaling applied to a particular size.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Size ToWpfSizesAdjustedForDpi(int pixel) =>
        new(pixel * this.wpfXPerPixel * this.pixelsPerDip, pixel * this.wpfYPerPixel * this.pixelsPerDip);

    /// <summary>
    /// Converts a x-axis point along the first quadrant to WPF points.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public double ToWpfX(int x) => x * this.wpfXPerPixel;

    /// <summary>
    /// Converts a y-axis point along the first quadrant to WPF points.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public double ToWpfY(int y) => y * this.wpfYPerPixel;

    #endregion
}
