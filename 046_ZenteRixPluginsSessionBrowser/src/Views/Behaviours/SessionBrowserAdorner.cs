/*
 * Draws a marker of two small filled triangles, one at each horizontal edge of an element. The
 * constructor adds the adorner to the element's adorner layer at once. After that, Remove only
 * collapses it and Update re-lays it out and shows it again, so one instance can be hidden and
 * reused. The drawing width comes from the nearest ItemsPresenter ancestor when there is one, with
 * a fixed height of 16. Otherwise it uses the element's own desired size.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours;

#nullable enable
[ExcludeFromCodeCoverage]
public sealed class SessionBrowserAdorner : Adorner
{
    #region Constructors

    public SessionBrowserAdorner(UIElement adornedElement)
    : base(adornedElement)
    {
        // The adorned element must have an adorner layer above it. Registering here is what puts
        // the adorner on screen.
        adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
        adornerLayer.Add(this);

        // The brush is looked up as a theme resource, and FindResource throws if the key cannot be
        // resolved.
        adornerColor = (Brush)FindResource(
        ActiproSoftware.Windows.Themes.AssetResourceKeys.ControlForegroundNormalBrushKey);
    }

    #endregion Constructors

    #region Fields

    private readonly Brush adornerColor;
    private readonly AdornerLayer adornerLayer;

    #endregion Fields

    #region Methods

    public void Remove()
    {
        // Remove leaves the adorner in the layer and only collapses it.
        Visibility = Visibility.Collapsed;
    }

    internal void Update()
    {
        adornerLayer.Update(AdornedElement);
        Visibility = Visibility.Visible;
    }

    #endregion Methods

    #region Override Methods

    protected override void OnRender(DrawingContext drawingContext)
    {
        DetermineAdornerWidth(AdornedElement, out var containerWidth, out var containerHeight);
        DrawAdornerArrows(drawingContext, containerWidth, containerHeight);
    }

    #endregion Override Methods

    #region Helpers

    private static void DetermineAdornerWidth(UIElement adorner, out double width, out double height)
    {
        var itemsPresenter = adorner.FindParent<ItemsPresenter>();
        if (itemsPresenter is null)
        {
            var size = new Rect(adorner.DesiredSize);
            width = size.Width;
            height = size.Height;
        }
        else
        {
            width = itemsPresenter.DesiredSize.Width;
            // Inside an ItemsPresenter the height is fixed at 16, so the arrows sit near the top
            // of the row.
            height = 16;
        }
    }

    private void DrawAdornerArrows(DrawingContext drawingContext, double containerWidth, double containerHeight)
    {
        // For height 16, arrowMiddleHeight is 4. The left triangle is then (4,4), (4,12), (9,8).
        // For width 200, the right one is (196,4), (196,12), (191,8), so both point inward.
        var arrowMiddleHeight = (containerHeight * 0.5) - 4;
        var adornerGeometry = new StreamGeometry();
        using (var geometryContext = adornerGeometry.Open())
        {
            geometryContext.BeginFigure(new Point(4, arrowMiddleHeight), true, /*isClosed*/true);

            var leftArrowPoints = new PointCollection { new Point(4, arrowMiddleHeight + 8), new Point(9, arrowMiddleHeight + 4) };
            geometryContext.PolyLineTo(leftArrowPoints, true, true);

            geometryContext.BeginFigure(new Point(containerWidth - 4, arrowMiddleHeight), true, /*isClosed*/true);
            var rightArrowPoints = new PointCollection { new Point(containerWidth - 4, arrowMiddleHeight + 8), new Point(containerWidth - 4 - 5, arrowMiddleHeight + 4) };
            geometryContext.PolyLineTo(rightArrowPoints, true, true);
        }
        // The same brush fills the triangles and draws their 2-pixel outline.
        drawingContext.DrawGeometry(adornerColor, new Pen(adornerColor, 2), adornerGeometry);
    }

    #endregion Helpers
}
#nullable disable
