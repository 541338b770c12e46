using System.Windows;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Access point to translate between coordinate systems
    /// data          - the values in the data set being expressed by the scatterplot
    /// pixels        - pixel coordinates
    /// WPF           - the WPF measure system
    /// </summary>
    public interface IGraphicsConversions
    {
        /// <summary>
        /// The layout information
        /// </summary>
        ClientDetails ClientDetails { get; }

        /// <summary>
        /// Returns coordinates of the ScatterplotDisplayArea in dataset space
        /// </summary>
        RectangleF DataSpaceCoords { get; }

        /// <summary>
        /// Number of datapoints that occupy a horizontal pixel width
        /// </summary>
        float DataXPerPixel { get; }

        /// <summary>
        /// Number of datapoints that occupy a vertical pixel height
        /// </summary>
        float DataYPerPixel { get; }

        /// <summary>
        /// Convert the given dataset height to pixels
        /// </summary>
        int DataToPixelHeight(float dataHeight);

        /// <summary>
        /// Convert the given dataset width to pixels
        /// </summary>
        int DataToPixelWidth(float dataWidth);

        /// <summary>
        /// Convert the given x-coord in dataspace to a pixel value
        /// </summary>
        int DataToPixelX(float dataX);

        /// <summary>
        /// Convert the given y-coord in dataspace to a pixel value
        /// </summary>
        int DataToPixelY(float dataY);

        /// <summary>
        /// Convert the given x-coord in dataspace to a wpf value
        /// </summary>
        double DataToWpfX(float dataX);

        /// <summary>
        /// Convert the given y-coord in dataspace to a wpf value
        /// </summary>
        double DataToWpfY(float dataY);

        /// <summary>
        /// Translate pixel height to coordinates in dataspace
        /// </summary>
        float PixelToDataHeight(int pixelHeight);

        /// <summary>
        /// Convert a graphics size in pixels to data coordinates
        /// </summary>
        PointF PixelToDataSize(GraphicsSize pixelSizes);

        /// <summary>
        /// Scale the pixelSize values to data so they appear to be unaffected by the device DPI
        /// </summary>
        /// <remarks>This method assumes pixelWidth and pixelHeight were <em>not</em> pre-scaled by WPF DpiScaling.DpiScaleXFactor and .DpiScaleYFactor respectively</remarks>
        PointF PixelToDataSizeAdjustedForDpi(int pixelWidth, int pixelHeight);

        /// <summary>
        /// Translate pixel width to coordinates in dataspace
        /// </summary>
        float PixelToDataWidth(int pixelWidth);

        /// <summary>
        /// Translate a WPF point to data coords
        /// </summary>
        /// <remarks>
        /// WPF Points are in device independent pixels. They must be
        /// scaled correctly before computing </remarks>
        PointF WpfToData(Point point);
    }
}
