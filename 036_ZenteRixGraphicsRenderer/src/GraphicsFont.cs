/*
 * Describes a WPF font (family, style, weight, stretch, point size and optional decoration), turns
 * strings into FormattedText with it, and tracks the font's height in device pixels. The point
 * size is converted once to WPF units in the constructor. UpdateHeight measures a sample string
 * against the given ClientDetails and raises HeightChanged only when the pixel height changes.
 * Equality and hashing cover the descriptive properties, not the derived Typeface, WpfSize or
 * PixelHeight.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class GraphicsFont : IGraphicsFont
    {
        /// <summary>
        /// Pen width UpdateHeight uses for the decoration of its sample text.
        /// </summary>
        internal const double TextDecorationPenThickness = 0.1;

        /// <summary>
        /// The sample spans digits, capitals and lower-case letters, so the measured height covers
        /// letters that rise above and drop below the baseline.
        /// </summary>
        private const string TextMeasureString = "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public event EventHandler HeightChanged;

        /// <summary>
        /// FontSize is converted to points here and back to WPF units by the chained constructor,
        /// then PixelHeight is measured; the other constructors leave PixelHeight at 0.
        /// </summary>
        public GraphicsFont(ClientDetails clientDetails) : this(clientDetails.FontName, ClientDetails.PointsFromFontSize(clientDetails.FontSize))
        {
            UpdateHeight(clientDetails);
        }

        public GraphicsFont(string familyName, double size) : this(new FontFamily(familyName), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, size, GraphicsFontTextDecoration.None)
        {
        }

        public GraphicsFont(FontFamily family, FontStyle style, FontWeight weight, FontStretch stretch, double size, GraphicsFontTextDecoration textDecoration)
        {
            Family = family;
            Style = style;
            Weight = weight;
            Stretch = stretch;
            Size = size;
            TextDecoration = textDecoration;

            Typeface = new Typeface(Family, Style, Weight, Stretch);
            WpfSize = ClientDetails.FontSizeFromPoints(Size);
        }

        public FontFamily Family { get; }

        public int PixelHeight { get; private set; }

        public double Size { get; }

        public FontStretch Stretch { get; }

        public FontStyle Style { get; }
        public GraphicsFontTextDecoration TextDecoration { get; }

        public Typeface Typeface { get; }

        public FontWeight Weight { get; }

        public double WpfSize { get; }

        /// <summary>
        /// Size is compared with ExtendedMath.Is rather than ==; the other fields use their default
        /// equality.
        /// </summary>
        public bool Equals(IGraphicsFont other)
        {
            if (other == null)
            {
                return false;
            }

            return EqualityComparer<FontFamily>.Default.Equals(Family, other.Family) &&
                   EqualityComparer<FontStyle>.Default.Equals(Style, other.Style) &&
                   EqualityComparer<FontWeight>.Default.Equals(Weight, other.Weight) &&
                   EqualityComparer<FontStretch>.Default.Equals(Stretch, other.Stretch) &&
                   EqualityComparer<GraphicsFontTextDecoration>.Default.Equals(TextDecoration, other.TextDecoration) &&
                   ExtendedMath.Is(Size, other.Size);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FormattedText FormatText(ClientDetails clientDetails, string text, Brush brush, Pen textDecorationPen)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            // The current culture, left-to-right flow and the client's PixelsPerDip apply to every
            // string; the text brush and decoration pen come from the caller.
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, WpfSize, brush, clientDetails.PixelsPerDip);

            if (TextDecoration != GraphicsFontTextDecoration.None)
            {
                TextDecorationCollection textDecorations = new TextDecorationCollection();
                // Strikethrough gives a strikethrough line, and any other non-None value gives an
                // underline, with zero offset measured in em units of the font rendering size.
                textDecorations.Add(new TextDecoration(TextDecoration == GraphicsFontTextDecoration.Strikethrough ? TextDecorationLocation.Strikethrough : TextDecorationLocation.Underline, textDecorationPen, 0, TextDecorationUnit.FontRenderingEmSize, TextDecorationUnit.FontRenderingEmSize));
                formattedText.SetTextDecorations(textDecorations);
            }

            return formattedText;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public GraphicsSize MeasureText(IGraphicsMeasurement measurement, string text)
        {
            GraphicsSize size;
            // Measurement is delegated to the given IGraphicsMeasurement, which receives this
            // font.
            measurement.Measure(text, this, out size);

            return size;
        }

        public void UpdateHeight(ClientDetails clientDetails)
        {
            // Only the height is read, so the brush colour has no effect on the result.
            FormattedText formattedText = FormatText(clientDetails, TextMeasureString, Brushes.White, new Pen(Brushes.White, TextDecorationPenThickness));

            int pixelHeight = clientDetails.ToPixelY(formattedText.Height);
            // HeightChanged fires only when the new pixel height differs, e.g. 15 to 18, and not
            // on repeated calls that yield the same height.
            if (PixelHeight != pixelHeight)
            {
                PixelHeight = pixelHeight;
                OnHeightChanged();
            }
        }

        public override bool Equals(object other)
        {
            if (!(other is IGraphicsFont))
            {
                return false;
            }

            return Equals((IGraphicsFont)other);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-and-xor by 397 wrap on overflow instead of throwing in a
            // checked build.
            unchecked
            {
                int hashCode = Family != null ? Family.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Style.GetHashCode();
                hashCode = (hashCode * 397) ^ Weight.GetHashCode();
                hashCode = (hashCode * 397) ^ Stretch.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)TextDecoration;
                hashCode = (hashCode * 397) ^ Size.GetHashCode();

                return hashCode;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsFont left, GraphicsFont right)
        {
            // Covers two nulls and the same instance; a null left with a non-null right is
            // unequal, and a non-null left defers to Equals, which returns false for a null right.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Mirrors operator == with every result negated.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsFont left, GraphicsFont right)
        {
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            if (ReferenceEquals(left, null))
            {
                return true;
            }

            return !left.Equals(right);
        }

        private void OnHeightChanged()
        {
            HeightChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
