/*
 * Converts between a normalized data space, the client's pixel grid and WPF units, and also offers
 * static angle and interpolation helpers. The data space runs from -1 to 1 on both axes, with +1
 * at the top, so pixel and WPF Y values, which grow downward, are mirrored through (1 - dataY).
 * The constructor computes the data units per pixel once from the client's pixel size, and every
 * conversion then scales by those two factors. WPF conversions go through the pixel position and
 * then multiply by the client's WPF units per pixel.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using System;

namespace ZenteRix.Plugins.Scatterplot.Graphics
{
    public class GraphicsConversions : ZenteRix.Plugins.Scatterplot.Interfaces.IGraphicsConversions
    {
        private readonly ClientDetails clientDetails;
        /// <summary>
        /// Fixed at -1..1 on both axes with Top above Bottom, matching the offsets used by the X
        /// and Y conversions.
        /// </summary>
        private readonly Data.RectangleF dataSpaceCoords;
        private readonly float dataXPerPixel;
        private readonly float dataYPerPixel;
        public GraphicsConversions(ClientDetails clientDetails)
        {
            this.clientDetails = clientDetails;
            dataSpaceCoords = new Data.RectangleF { Left = -1f, Top = 1f, Right = 1f, Bottom = -1f };
            // The span of 2 data units is divided by the pixel count. For example, PixelWidth 800
            // gives 0.0025 units per pixel; a width of 0 gives an infinite factor, because the
            // division is in float.
            dataXPerPixel = 2f / clientDetails.PixelWidth;
            dataYPerPixel = 2f / clientDetails.PixelHeight;
        }

        public ClientDetails ClientDetails
            => clientDetails;

        public Data.RectangleF DataSpaceCoords
            => dataSpaceCoords;

        public float DataXPerPixel =>
            dataXPerPixel;

        public float DataYPerPixel =>
            dataYPerPixel;

        public int DataToPixelHeight(float dataHeight) =>
            (int)Math.Ceiling(dataHeight / dataYPerPixel);

        public int DataToPixelWidth(float dataWidth) =>
            (int)Math.Ceiling(dataWidth / dataXPerPixel);

        /// <summary>
        /// The +1 shifts -1..1 to 0..2 before scaling, and Ceiling rounds any fraction up. With
        /// 0.0025 units per pixel, dataX 0 maps to pixel 400.
        /// </summary>
        public int DataToPixelX(float dataX) =>
            (int)Math.Ceiling((dataX + 1) / dataXPerPixel);

        /// <summary>
        /// Flips the axis, so dataY 1 gives row 0 and dataY -1 gives PixelHeight.
        /// </summary>
        public int DataToPixelY(float dataY) =>
            (int)Math.Ceiling((1 - dataY) / dataYPerPixel);

        /// <summary>
        /// Same pixel position as DataToPixelX, but unrounded and scaled into WPF units.
        /// </summary>
        public double DataToWpfX(float dataX) =>
            (dataX + 1) / dataXPerPixel * clientDetails.WpfXPerPixel;

        public double DataToWpfY(float dataY) =>
            (1 - dataY) / dataYPerPixel * clientDetails.WpfYPerPixel;

        public float PixelToDataHeight(int pixelHeight) =>
            pixelHeight * dataYPerPixel;

        public Data.PointF PixelToDataSize(GraphicsSize pixelSizes) =>
            new Data.PointF(pixelSizes.Width * dataXPerPixel, pixelSizes.Height * dataYPerPixel);
        /// <summary>
        /// Like PixelToDataSize, but each result is also multiplied by the client's PixelsPerDip.
        /// </summary>
        public Data.PointF PixelToDataSizeAdjustedForDpi(int pixelWidth, int pixelHeight) =>
            new Data.PointF((float)(pixelWidth * dataXPerPixel * clientDetails.PixelsPerDip), (float)(pixelHeight * dataYPerPixel * clientDetails.PixelsPerDip));

        public float PixelToDataWidth(int pixelWidth) =>
            pixelWidth * dataXPerPixel;

        /// <summary>
        /// Inverse of DataToWpfX and DataToWpfY: divides out the WPF scale, converts pixels to data
        /// units, then undoes the offset and the Y flip.
        /// </summary>
        public Data.PointF WpfToData(System.Windows.Point point) =>
            new Data.PointF((float)(point.X / clientDetails.WpfXPerPixel) * dataXPerPixel - 1, 1 - (float)(point.Y / clientDetails.WpfYPerPixel) * dataYPerPixel);

        #region Static Methods

        public static double DegToRad(double angle) =>
            (Math.PI / 180) * angle;

        public static float DegToRad(float angle) =>
            (float)(Math.PI / 180) * angle;

        /// <summary>
        /// Amount 0 returns from and 1 returns to; the amount is not clamped, so values outside
        /// 0..1 extrapolate.
        /// </summary>
        public static double Lerp(double from, double to, double amount) =>
            (1 - amount) * from + amount * to;

        public static float Lerp(float from, float to, float amount) =>
            (1f - amount) * from + amount * to;

        public static double RadToDeg(double angle) =>
            angle * 180 / Math.PI;

        public static float RadToDeg(float angle) =>
            angle * (float)(180 / Math.PI);

        #endregion Static Methods
    }
}
