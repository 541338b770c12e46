using System;
using System.Globalization;

namespace ZenteRix.Api.Core
{
    /// <summary>
    /// A colour with alpha, independent of the UI toolkit; as text it is "#AARRGGBB". A value type:
    /// callers keep an absent colour as AtlasColor? and the "no colour set" value as
    /// <see cref="Default"/> (all zero, transparent). The channels are set again when a saved workbook is read.
    /// </summary>
    public readonly struct AtlasColor : IEquatable<AtlasColor>
    {
        public static readonly AtlasColor Default = default;

        public AtlasColor()
            : this(255, 0, 0, 0)
        {
        }

        /// <summary>
        /// An opaque colour.
        /// </summary>
        public AtlasColor(byte r, byte g, byte b)
            : this(255, r, g, b)
        {
        }

        public AtlasColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Reads "#AARRGGBB" or "#RRGGBB" (opaque).
        /// </summary>
        public AtlasColor(string text)
        {
            var hex = (text ?? throw new ArgumentNullException(nameof(text))).TrimStart('#');
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }

            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
            {
                throw new FormatException($"'{text}' is not a colour.");
            }

            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        public byte A { get; init; }

        public byte R { get; init; }

        public byte G { get; init; }

        public byte B { get; init; }

        /// <summary>
        /// The colour packed into 32 bits as 0xAARRGGBB.
        /// </summary>
        public uint ColorValue => (uint)(A << 24 | R << 16 | G << 8 | B);

        /// <summary>
        /// A shade of the colour that stands out against it: darker for a light colour, lighter for a dark one.
        /// </summary>
        public AtlasColor GetContrastShade()
        {
            var luminance = 0.299 * R + 0.587 * G + 0.114 * B;
            return luminance >= 128
                ? new AtlasColor(A, (byte)(R / 4), (byte)(G / 4), (byte)(B / 4))
                : new AtlasColor(A, (byte)(R + (255 - R) * 3 / 4), (byte)(G + (255 - G) * 3 / 4), (byte)(B + (255 - B) * 3 / 4));
        }

        public static bool operator ==(AtlasColor left, AtlasColor right) => left.Equals(right);

        public static bool operator !=(AtlasColor left, AtlasColor right) => !(left == right);

        public bool Equals(AtlasColor other) => A == other.A && R == other.R && G == other.G && B == other.B;

        public override bool Equals(object obj) => obj is AtlasColor other && Equals(other);

        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}
