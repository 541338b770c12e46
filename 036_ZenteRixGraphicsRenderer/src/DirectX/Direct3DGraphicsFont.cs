/*
 * Draws text with Direct3D by turning each character into a textured quad cut from a glyph atlas.
 * The first instance for a given font measures every atlas character with GDI+ into a FontDetails
 * kept in a static cache, so later instances for that font reuse the same bounds and atlas
 * bitmaps. Each foreground/background pair gets its own atlas bitmap, rendered once per font and
 * shared. Each instance uploads that bitmap as a texture on first use, keeps it, and disposes it
 * with itself. The shared caches are changed under PadLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Media;
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using SharpDX.Direct3D11;
using FontStyle = System.Drawing.FontStyle;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using BindFlags = SharpDX.Direct3D11.BindFlags;
using Format = SharpDX.DXGI.Format;
using Texture2D = SharpDX.Direct3D11.Texture2D;
using Texture2DDescription = SharpDX.Direct3D11.Texture2DDescription;
using AtlasColor = ZenteRix.Api.Core.AtlasColor;

namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// A Direct3DGraphicsFont.
/// </summary>
internal sealed class Direct3DGraphicsFont : DisposableBase
{
    #region Constructors
    /// <summary>
    /// Initialises a new instance of the <see cref="Direct3DGraphicsFont"/> class.
    /// </summary>
    /// <param name="clientDetails">The client details.</param>
    /// <param name="font">The font.</param>
    public Direct3DGraphicsFont(ClientDetails clientDetails, IGraphicsFont font)
    {
        // The static font cache is shared by every instance, so lookup and creation run under the
        // lock. The ClientDetails only matter the first time a font is seen; later instances reuse
        // the cached details unchanged.
        lock (PadLock)
        {
            fontDetails = GetFontDetails(clientDetails, font);
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Draws the text.
    /// </summary>
    /// <param name="direct3D">The d3d.</param>
    /// <param name="direct3DRenderer">The renderer.</param>
    /// <param name="message">The message.</param>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="rotationAngle">The rotation angle in degrees.</param>
    /// <param name="foregroundColour">The foreground colour.</param>
    /// <param name="backgroundColour">The background colour.</param>
    public void DrawText(IDirect3D direct3D, Direct3DRenderer direct3DRenderer, string message, int x, int y,
        double rotationAngle, AtlasColor foregroundColour, AtlasColor? backgroundColour)
    {
        // Any angle whose magnitude is not above double.Epsilon counts as zero and takes the
        // non-rotating AddQuad overload.
        var useRotation = Math.Abs(rotationAngle) > double.Epsilon;
        var radians = useRotation ? GraphicsAngle.DegreesToRadians((float) rotationAngle) : 0.0f;
        // A null background becomes AtlasColor.Default, which TextColour treats as transparent, so
        // it also selects the anti-aliased rendering mode for the atlas.
        var colour = new TextColour(foregroundColour, backgroundColour ?? AtlasColor.Default);
        // Creates and caches the texture for this colour pair on first use, so the first draw in a
        // new colour costs a bitmap render and a GPU upload.
        var textureView = GetAtlasTexture(direct3D, colour);
        // The cursor stays a float and is only truncated per quad, so fractional glyph widths add
        // up without drift.
        var cursorX = (float) x;

        for (var i = 0; i < message.Length; i++)
        {
            var characterBounds = GetCharacterBounds(message[i]);
            // The quad starts at the cursor and spans the glyph width; its top and bottom are the
            // glyph's atlas offsets added to y, so glyphs keep their vertical placement within the
            // line.
            var destination = new GraphicsRectangle((int) cursorX, (int) (y + characterBounds.Top), (int) (cursorX + characterBounds.Width), (int) (y + characterBounds.Bottom));
            // Atlas pixel bounds become 0–1 texture coordinates; for example Left 40 and Right 48
            // in an atlas 800 wide give u from 0.05 to 0.06.
            var source = RectangleF.FromLTRB(characterBounds.Left / fontDetails.AtlasWidth, characterBounds.Top / fontDetails.AtlasHeight, characterBounds.Right / fontDetails.AtlasWidth, characterBounds.Bottom / fontDetails.AtlasHeight);

            // Every character of a rotated string receives the same angle and the text origin (x,
            // y), not its own position.
            if (useRotation)
            {
                direct3DRenderer.AddQuad(destination.Left, destination.Top, destination.Right, destination.Bottom, source.Left,
                    source.Top, source.Right, source.Bottom, radians, x, y, textureView, false);
            }
            else
            {
                direct3DRenderer.AddQuad(destination.Left, destination.Top, destination.Right, destination.Bottom, source.Left,
                    source.Top, source.Right, source.Bottom, textureView, false);
            }

            // Advances by the measured width, so glyph spacing follows the atlas layout with no
            // extra kerning.
            cursorX += characterBounds.Width;
        }
    }

    /// <summary>
    /// Measures the text.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <returns>The text size.</returns>
    public GraphicsSize MeasureText(string message)
    {
        // Empty text gives a 0 by 0 size.
        var width = 0.0f;
        var height = 0.0f;

        for (var i = 0; i < message.Length; i++)
        {
            var characterBounds = GetCharacterBounds(message[i]);
            width += characterBounds.Width;
            // Height is the tallest glyph box, not a sum, because the text is laid out on a single
            // line.
            height = Math.Max(height, characterBounds.Height);
        }

        // Sizes are rounded only at the end, so for example three glyphs 5.4 wide report 16 rather
        // than 15.
        return new GraphicsSize((int) Math.Round(width), (int) Math.Round(height));
    }
    #endregion

    #region Protected Methods
    /// <inheritdoc/>
    protected override void OnDisposeManagedResources()
    {
        // Only this instance's GPU textures are released; the bounds and atlas bitmaps in the
        // static cache stay for later instances.
        foreach (var textureView in atlasTextures.Values)
        {
            textureView.Dispose();
        }
    }
    #endregion

    #region Private Types
    /// <summary>
    /// Key for the per-colour atlas caches; equality and hashing cover both colours, so a change in
    /// either selects a different atlas.
    /// </summary>
    private struct TextColour : IEquatable<TextColour>
    {
        #region Constructors
        /// <summary>
        /// Initialises a new instance of the <see cref="TextColour"/> struct.
        /// </summary>
        /// <param name="foreground">The foreground.</param>
        /// <param name="background">The background.</param>
        public TextColour(AtlasColor foreground, AtlasColor background)
        {
            Foreground = foreground;
            Background = background;
        }
        #endregion

        #region Public Properties
        public AtlasColor Foreground { get; }
        public AtlasColor Background { get; }
        /// <summary>
        /// A Default background means no fill behind the glyphs.
        /// </summary>
        public bool IsTransparent => Background == AtlasColor.Default;
        #endregion

        #region Public Methods
        public bool Equals(TextColour other)
        {
            return Foreground.Equals(other.Foreground) && Background.Equals(other.Background);
        }

        public override bool Equals(object? obj)
        {
            return obj is TextColour other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply wrap instead of throwing on overflow.
                return (Foreground.GetHashCode() * 397) ^ Background.GetHashCode();
            }
        }
        #endregion
    }

    /// <summary>
    /// Per-font data shared through the static cache: the measured glyph rectangles, the atlas
    /// extent they need, the GDI+ font, and a bitmap for each colour pair.
    /// </summary>
    private class FontDetails
    {
        #region Public Fields
        /// <summary>
        /// Bitmaps stay device-independent here so that every instance using this font can upload
        /// them to its own device.
        /// </summary>
        public readonly Dictionary<TextColour, System.Drawing.Bitmap> AtlasBitmaps = new();
        public readonly Dictionary<char, RectangleF> CharactersBounds = new();
        public float AtlasHeight;
        public float AtlasWidth;
        public Font Font;
        #endregion
    }
    #endregion

    #region Private Fields
    /// <summary>
    /// Characters are separated by spaces; the repeated spaces are measured and take up width, but
    /// only the first is stored as the glyph for ' '.
    /// </summary>
    private const string AtlasCharacters = "  a b c d e f g h i j k l m n o p q r s t u v w x y z A B C D E F G H I J K L M N O P Q R S T U V W X Y Z 0 1 2 3 4 5 6 7 8 9 . , : ; ' \" [ ] { } ( ) < > \\ / ! £ $ % ^ & * - + _ = # ~ ? @ | ¬ ` Δ";
    /// <summary>
    /// Caps how many characters go into one MeasureCharacterRanges call, because GDI+ accepts at
    /// most 32 measurable ranges per string format.
    /// </summary>
    private const int CharacterBlockMaxSize = 32;
    /// <summary>
    /// Used for any character not in the atlas; it must be one of the atlas characters, or lookups
    /// of unknown characters fail.
    /// </summary>
    private const char MissingCharacterFallback = '¬';
    private static readonly object PadLock = new();
    private static readonly Dictionary<IGraphicsFont, FontDetails> Fonts = new();
    /// <summary>
    /// Owned by this instance because textures belong to the device that created them.
    /// </summary>
    private readonly Dictionary<TextColour, ShaderResourceView> atlasTextures = new();
    private readonly FontDetails fontDetails;
    #endregion

    #region Private Methods
    private System.Drawing.Bitmap CreateAtlasBitmap(TextColour colour)
    {
        // Bitmap size rounds the float atlas extent up so the rightmost and lowest glyph pixels
        // fit.
        var bitmap = new System.Drawing.Bitmap((int) Math.Ceiling(fontDetails.AtlasWidth),
            (int) Math.Ceiling(fontDetails.AtlasHeight), PixelFormat.Format32bppArgb);

        using (var g = System.Drawing.Graphics.FromImage(bitmap))
        {
            // Transparent backgrounds use grayscale anti-aliasing; opaque ones use ClearType.
            SetFontSettings(g, colour.IsTransparent);

            // Fills the whole atlas first, so areas without glyphs take the background colour or
            // stay transparent.
            g.Clear(colour.Background.ToDrawingColor());

            var stringFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip)
            {
                Alignment = StringAlignment.Center
            };

            using (stringFormat)
            using (var brush = new SolidBrush(colour.Foreground.ToDrawingColor()))
            {
                // Each glyph is drawn centred inside the rectangle measured for it, so the texture
                // coordinates computed from the same rectangles line up.
                foreach (var characterBounds in fontDetails.CharactersBounds.OrderBy(kvp => kvp.Value.Left))
                {
                    // A space is drawn as the "\x7f" character instead of a space string.
                    g.DrawString(characterBounds.Key == ' ' ? "\x7f" : characterBounds.Key.ToString(),
                        fontDetails.Font, brush, characterBounds.Value, stringFormat);
                }
            }
        }

        return bitmap;
    }

    private ShaderResourceView CreateAtlasTexture(IDirect3D direct3D, TextColour colour)
    {
        // Locked because GetAtlasBitmap may add to the bitmap cache that all instances of this
        // font share.
        lock (PadLock)
        {
            var bitmap = GetAtlasBitmap(colour);
            // GDI+ 32bpp ARGB is stored as B, G, R, A bytes in memory, matching the B8G8R8A8
            // texture format below without conversion.
            var bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);

            try
            {
                // The pixels are passed as initial data with the bitmap's stride; a single mip
                // level and no CPU access mean the texture is never updated afterwards.
                using var texture = new Texture2D(direct3D.Device,
                    new Texture2DDescription
                    {
                        Width = bitmapData.Width,
                        Height = bitmapData.Height,
                        ArraySize = 1,
                        MipLevels = 1,
                        BindFlags = BindFlags.ShaderResource,
                        Usage = ResourceUsage.Default,
                        CpuAccessFlags = CpuAccessFlags.None,
                        Format = Format.B8G8R8A8_UNorm,
                        OptionFlags = ResourceOptionFlags.None,
                        SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0)
                    },
                    new[]
                    {
                        new SharpDX.DataRectangle(bitmapData.Scan0, bitmapData.Stride)
                    });

                // The view is what DrawText hands to the renderer and what the cache keeps;
                // disposing the local texture only drops this method's own reference to it.
                return new ShaderResourceView(direct3D.Device, texture);
            }
            finally
            {
                // Unlocking in finally keeps the bitmap usable even when texture creation throws.
                bitmap.UnlockBits(bitmapData);
            }
        }
    }

    private static FontDetails CreateFontDetails(ClientDetails clientDetails, IGraphicsFont font)
    {
        // Converts the font's size into pixels; for example a WpfSize of 12 with WpfYPerPixel 0.75
        // gives a 16-pixel em size.
        var emSize = (float) (font.WpfSize / clientDetails.WpfYPerPixel);
        var fontStyle = FontStyle.Regular;

        if (font.Style == System.Windows.FontStyles.Italic)
        {
            fontStyle |= FontStyle.Italic;
        }

        if (font.Weight == System.Windows.FontWeights.Bold)
        {
            fontStyle |= FontStyle.Bold;
        }

        // Strikethrough and underline each add their style flag and then fall into the None case
        // to leave the switch; any other value throws.
        switch (font.TextDecoration)
        {
            case GraphicsFontTextDecoration.Strikethrough:
                fontStyle |= FontStyle.Strikeout;
                goto case GraphicsFontTextDecoration.None;

            case GraphicsFontTextDecoration.Underline:
                fontStyle |= FontStyle.Underline;
                goto case GraphicsFontTextDecoration.None;

            case GraphicsFontTextDecoration.None:
                break;

            default:
                throw new InvalidOperationException($"Unsupported {nameof(font.TextDecoration)}: {font.TextDecoration}");
        }

        var details = new FontDetails
        {
            Font = new Font(font.Family.Source, emSize, fontStyle, GraphicsUnit.Pixel),
            AtlasWidth = 0,
            AtlasHeight = 0
        };

        // A memory device context created against the screen gives GDI+ a surface to measure on
        // without a window; it is deleted in the finally block.
        var mscandivDc = NativeMethods.CreateCompatibleDC(IntPtr.Zero);

        try
        {
            using var graphics = System.Drawing.Graphics.FromHdc(mscandivDc);

            // Measuring uses the ClearType settings, so the bounds are taken with those settings
            // whichever colour pair later renders the atlas.
            SetFontSettings(graphics, false);

            var index = 0;
            var x = 0.0f;

            while (index < AtlasCharacters.Length)
            {
                // Splits the character list into chunks of at most 32; the last chunk holds the
                // remainder.
                var nextIndex = Math.Min(index + CharacterBlockMaxSize, AtlasCharacters.Length);
                var characterBlock = AtlasCharacters.Substring(index, nextIndex - index);
                var characterRanges = new CharacterRange[characterBlock.Length];

                for (var i = 0; i < characterRanges.Length; i++)
                {
                    // One single-character range per position, so every character gets its own
                    // measured region.
                    characterRanges[i] = new CharacterRange(i, 1);
                }

                using var stringFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip);

                stringFormat.SetMeasurableCharacterRanges(characterRanges);

                // An empty layout rectangle together with NoClip measures the block as one
                // unbounded line.
                var measurementRegions = graphics.MeasureCharacterRanges(characterBlock, details.Font, RectangleF.Empty, stringFormat);
                var width = 0.0f;

                for (var i = 0; i < characterRanges.Length; i++)
                {
                    var characterBounds = measurementRegions[i].GetBounds(graphics);

                    // Measured bounds are relative to the start of the block, so they are shifted
                    // by the total width of the earlier blocks to place glyphs side by side in one
                    // horizontal strip.
                    characterBounds.Offset(x, 0);

                    var character = characterBlock[i];

                    // The first occurrence of a character wins; the atlas extent grows only from
                    // stored glyphs.
                    if (details.CharactersBounds.TryAdd(character, characterBounds))
                    {
                        details.AtlasWidth = Math.Max(details.AtlasWidth, characterBounds.Right);
                        details.AtlasHeight = Math.Max(details.AtlasHeight, characterBounds.Bottom);
                    }

                    // Width grows for duplicates too, so the next block starts after every
                    // character measured in this one.
                    width += characterBounds.Width;
                }

                index = nextIndex;
                x += width;
            }
        }
        finally
        {
            NativeMethods.DeleteDC(mscandivDc);
        }

        return details;
    }

    private System.Drawing.Bitmap GetAtlasBitmap(TextColour colour)
    {
        // Builds the bitmap lazily and keeps it for the lifetime of the shared FontDetails;
        // callers hold PadLock.
        if (!fontDetails.AtlasBitmaps.TryGetValue(colour, out var bitmap))
        {
            bitmap = CreateAtlasBitmap(colour);
            fontDetails.AtlasBitmaps.Add(colour, bitmap);
        }

        return bitmap;
    }

    private ShaderResourceView GetAtlasTexture(IDirect3D direct3D, TextColour colour)
    {
        // Per-instance cache; a colour pair is uploaded at most once per instance.
        if (!atlasTextures.TryGetValue(colour, out var textureView))
        {
            textureView = CreateAtlasTexture(direct3D, colour);
            atlasTextures.Add(colour, textureView);
        }

        return textureView;
    }

    private RectangleF GetCharacterBounds(char character)
    {
        // Unknown characters take the fallback glyph's rectangle, so they draw and measure like
        // that glyph.
        if (!fontDetails.CharactersBounds.TryGetValue(character, out var bounds))
        {
            bounds = fontDetails.CharactersBounds[MissingCharacterFallback];
        }

        return bounds;
    }

    private static FontDetails GetFontDetails(ClientDetails clientDetails, IGraphicsFont font)
    {
        // Caches details keyed by the font instance; the first caller's ClientDetails set the
        // pixel size for everyone.
        if (!Fonts.TryGetValue(font, out var details))
        {
            details = CreateFontDetails(clientDetails, font);
            Fonts.Add(font, details);
        }

        return details;
    }

    private static void SetFontSettings(System.Drawing.Graphics g, bool isTransparent)
    {
        g.SmoothingMode = SmoothingMode.HighQuality;
        // AntiAliasGridFit for a transparent background and ClearTypeGridFit for an opaque one.
        g.TextRenderingHint = isTransparent ? TextRenderingHint.AntiAliasGridFit : TextRenderingHint.ClearTypeGridFit;
    }
    #endregion
}
