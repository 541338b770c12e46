/*
 * Draws one filled bar for a single parameter value as a Windows Forms control that can also act
 * as a drag source and drop target for parameter sets. Callers set colours and orientation first,
 * then limits and markers, then the value as a percentage from 0 to 100. Each setter writes shared
 * fields under one lock and then invalidates. OnPaint fills the whole client area with the value
 * colour and paints background over the part the value does not reach. It then draws triangular
 * limit markers, whose pixel points UpdateLimitPoints rebuilds when the limits change or the
 * control is resized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZenteRix.Api.Core;
using ZenteRix.Api.Model;
using ZenteRix.Platform.Presentation.Wpf.WindowsForms;
using ZenteRix.Plugins.BlockBarDisplay.Interfaces;

namespace ZenteRix.Plugins.BlockBarDisplay
{
    /// <summary>
    /// Every position is kept as a percentage of the bar and is turned into pixels only when
    /// painting or when the marker points are rebuilt, so a resize needs no stored value to change.
    /// </summary>
    internal sealed class BlockBarControl : DragDropControlBase, IBlockBarControl
    {
        /// <summary>
        /// The backing triangles are 2 px longer (10 against 8) and 1 px wider on each side (5
        /// against 4) than the coloured markers, so the white triangle drawn first shows as a thin
        /// border round each marker.
        /// </summary>
        private const int MarkerPointerBackgroundOffset = 10;
        private const int MarkerBodyBackgroundOffset = 5;
        /// <summary>
        /// Value, limits and zero point all use a 0 to 100 scale, and this divisor turns them into
        /// fractions of the client width or height.
        /// </summary>
        private const double MaximumPercentage = 100.0;
        private const int MarkerPointerOffset = 8;
        private const int MarkerBodyOffset = 4;
        
        /// <summary>
        /// Serialises the setters against OnPaint so a paint never mixes old and new settings; each
        /// setter calls Invalidate only after releasing it.
        /// </summary>
        private readonly object lockDisplayitems = new();

        /// <summary>
        /// Holds the enum's default value until SetDisplayColoursAndOrientation runs.
        /// </summary>
        private Enumerations.DisplayOrientations displayOrientation;

        private SolidBrush brushBackgroundSolid;
        /// <summary>
        /// The three status brushes fill the bar when conditional colouring is on and also colour
        /// the marker triangles.
        /// </summary>
        private SolidBrush brushCriticalValue;
        /// <summary>
        /// Spans the whole client rectangle, so it is rebuilt on each resize to keep the gradient
        /// stretched over the current bar size.
        /// </summary>
        private LinearGradientBrush brushValueGradient;
        private SolidBrush brushValueSolid;
        private SolidBrush brushWarningValue;
        private SolidBrush brushWithinRangeValue;

        private Color colourBackground;
        private Color colourValueGradientPrimary;
        /// <summary>
        /// Equals the primary colour unless gradient colouring is chosen, in which case it is a
        /// lightened copy.
        /// </summary>
        private Color colourValueGradientSecondary;

        /// <summary>
        /// Each array is a three-point triangle in client pixels; all stay null until
        /// UpdateLimitPoints first runs.
        /// </summary>
        private Point[] pointCriticalMaximum;
        private Point[] pointCriticalMaximumBackground;
        private Point[] pointCriticalMinimum;
        private Point[] pointCriticalMinimumBackground;
        private Point[] pointWarningMaximum;
        private Point[] pointWarningMaximumBackground;
        private Point[] pointWarningMinimum;
        private Point[] pointWarningMinimumBackground;

        private double displayValueCriticalMaximumPercentage;
        private double displayValueCriticalMinimumPercentage;
        private double displayValueWarningMinimumPercentage;
        private double displayValueWarningMaximumPercentage;

        /// <summary>
        /// When both flags are set, the critical one wins in OnPaint.
        /// </summary>
        private bool displayValueInCriticalRange;
        private bool displayValueInWarningRange;
        private double displayValuePercentage;

        private bool foregroundBrushIsGradient;
        private bool showCriticalLimitsMarkers;
        private bool showWarningLimitsMarkers;
        private bool useConditionalColouring;

        /// <summary>
        /// Read only when useZeroValue is true; marks where zero sits on the 0 to 100 scale.
        /// </summary>
        private double zeroPercentage;
        /// <summary>
        /// Stays false until the first accepted SetDisplayValue and again after ClearDisplay; while
        /// false, OnPaint draws only the background.
        /// </summary>
        private bool showDisplayItems;

        private bool useZeroValue;

        private bool disposed;

        public ParameterSetModel ParameterSetModel { get; set; }

        public BlockBarControl()
        {
            // Initialise background colour
            BackColor = Color.Transparent;
            // Without it the value fill followed by the background overpaint could be seen as
            // flicker.
            DoubleBuffered = true;
            // Removed again in UnsubscribeFromEvents.
            SizeChanged += HandleBlockBarControlSizeChanged;
        }

        /// <summary>
        /// Turns the four limit percentages into triangle points for the current orientation and
        /// client size. It reads the orientation and limit fields, so it has to run after they are
        /// set.
        /// </summary>
        private void UpdateLimitPoints()
        {
            // Update critical and warning limit points
            var updateRectangle = ClientRectangle;

            // Vertical bars grow upwards, so y is measured down from the top: height 200 and a
            // limit of 80% give 200 * (20 / 100) = 40.
            if (displayOrientation == Enumerations.DisplayOrientations.Vertical)
            {
                var criticalMaximumY =
                    (int) (updateRectangle.Height * ((MaximumPercentage - displayValueCriticalMaximumPercentage) / MaximumPercentage));
                var criticalMinimumY =
                    (int) (updateRectangle.Height * ((MaximumPercentage - displayValueCriticalMinimumPercentage) / MaximumPercentage));
                var warningMaximumY =
                    (int) (updateRectangle.Height * ((MaximumPercentage - displayValueWarningMaximumPercentage) / MaximumPercentage));
                var warningMinimumY =
                    (int) (updateRectangle.Height * ((MaximumPercentage - displayValueWarningMinimumPercentage) / MaximumPercentage));

                // Tip 8 px in from the right edge at the limit's y, base on the right edge
                // spanning 4 px above and below, so the triangle points into the bar.
                pointCriticalMaximum = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerOffset, criticalMaximumY),
                    new Point(updateRectangle.Right, criticalMaximumY - MarkerBodyOffset),
                    new Point(updateRectangle.Right, criticalMaximumY + MarkerBodyOffset)
                };

                pointCriticalMinimum = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerOffset, criticalMinimumY),
                    new Point(updateRectangle.Right, criticalMinimumY - MarkerBodyOffset),
                    new Point(updateRectangle.Right, criticalMinimumY + MarkerBodyOffset)
                };

                pointWarningMaximum = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerOffset, warningMaximumY),
                    new Point(updateRectangle.Right, warningMaximumY - MarkerBodyOffset),
                    new Point(updateRectangle.Right, warningMaximumY + MarkerBodyOffset)
                };
                pointWarningMinimum = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerOffset, warningMinimumY),
                    new Point(updateRectangle.Right, warningMinimumY - MarkerBodyOffset),
                    new Point(updateRectangle.Right, warningMinimumY + MarkerBodyOffset)
                };

                // The same triangles, one size larger, to be painted white underneath.
                pointCriticalMaximumBackground = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerBackgroundOffset, criticalMaximumY),
                    new Point(updateRectangle.Right, criticalMaximumY - MarkerBodyBackgroundOffset),
                    new Point(updateRectangle.Right, criticalMaximumY + MarkerBodyBackgroundOffset)
                };

                pointCriticalMinimumBackground = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerBackgroundOffset, criticalMinimumY),
                    new Point(updateRectangle.Right, criticalMinimumY - MarkerBodyBackgroundOffset),
                    new Point(updateRectangle.Right, criticalMinimumY + MarkerBodyBackgroundOffset)
                };

                pointWarningMaximumBackground = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerBackgroundOffset, warningMaximumY),
                    new Point(updateRectangle.Right, warningMaximumY - MarkerBodyBackgroundOffset),
                    new Point(updateRectangle.Right, warningMaximumY + MarkerBodyBackgroundOffset)
                };
                pointWarningMinimumBackground = new[]
                {
                    new Point(updateRectangle.Right - MarkerPointerBackgroundOffset, warningMinimumY),
                    new Point(updateRectangle.Right, warningMinimumY - MarkerBodyBackgroundOffset),
                    new Point(updateRectangle.Right, warningMinimumY + MarkerBodyBackgroundOffset)
                };
            }
            else
            {
                // Horizontal bars grow rightwards: width 300 and a limit of 25% give x = 75, and
                // the cast truncates any fraction.
                var criticalMaximumX = (int) (updateRectangle.Width * (displayValueCriticalMaximumPercentage / MaximumPercentage));
                var criticalMinimumX = (int) (updateRectangle.Width * (displayValueCriticalMinimumPercentage / MaximumPercentage));
                var warningMaximumX = (int) (updateRectangle.Width * (displayValueWarningMaximumPercentage / MaximumPercentage));
                var warningMinimumX = (int) (updateRectangle.Width * (displayValueWarningMinimumPercentage / MaximumPercentage));

                // Tip 8 px below the top edge at the limit's x, base along the top edge spanning 4
                // px each side, so the triangle points down into the bar.
                pointCriticalMaximum = new[]
                {
                    new Point(criticalMaximumX, updateRectangle.Top + MarkerPointerOffset),
                    new Point(criticalMaximumX - MarkerBodyOffset, updateRectangle.Top),
                    new Point(criticalMaximumX + MarkerBodyOffset, updateRectangle.Top)
                };

                pointCriticalMinimum = new[]
                {
                    new Point(criticalMinimumX, updateRectangle.Top + MarkerPointerOffset),
                    new Point(criticalMinimumX - MarkerBodyOffset, updateRectangle.Top),
                    new Point(criticalMinimumX + MarkerBodyOffset, updateRectangle.Top)
                };
                pointWarningMaximum = new[]
                {
                    new Point(warningMaximumX, updateRectangle.Top + MarkerPointerOffset),
                    new Point(warningMaximumX - MarkerBodyOffset, updateRectangle.Top),
                    new Point(warningMaximumX + MarkerBodyOffset, updateRectangle.Top)
                };
                pointWarningMinimum = new[]
                {
                    new Point(warningMinimumX, updateRectangle.Top + MarkerPointerOffset),
                    new Point(warningMinimumX - MarkerBodyOffset, updateRectangle.Top),
                    new Point(warningMinimumX + MarkerBodyOffset, updateRectangle.Top)
                };

                pointCriticalMaximumBackground = new[]
                {
                    new Point(criticalMaximumX, updateRectangle.Top + MarkerPointerBackgroundOffset),
                    new Point(criticalMaximumX - MarkerBodyBackgroundOffset, updateRectangle.Top),
                    new Point(criticalMaximumX + MarkerBodyBackgroundOffset, updateRectangle.Top)
                };

                pointCriticalMinimumBackground = new[]
                {
                    new Point(criticalMinimumX, updateRectangle.Top + MarkerPointerBackgroundOffset),
                    new Point(criticalMinimumX - MarkerBodyBackgroundOffset, updateRectangle.Top),
                    new Point(criticalMinimumX + MarkerBodyBackgroundOffset, updateRectangle.Top)
                };

                pointWarningMaximumBackground = new[]
                {
                    new Point(warningMaximumX, updateRectangle.Top + MarkerPointerBackgroundOffset),
                    new Point(warningMaximumX - MarkerBodyBackgroundOffset, updateRectangle.Top),
                    new Point(warningMaximumX + MarkerBodyBackgroundOffset, updateRectangle.Top)
                };
                pointWarningMinimumBackground = new[]
                {
                    new Point(warningMinimumX, updateRectangle.Top + MarkerPointerBackgroundOffset),
                    new Point(warningMinimumX - MarkerBodyBackgroundOffset, updateRectangle.Top),
                    new Point(warningMinimumX + MarkerBodyBackgroundOffset, updateRectangle.Top)
                };
            }
        }

        private void HandleBlockBarControlSizeChanged(object sender, EventArgs e)
        {
            // Update scale to new image size
            if (foregroundBrushIsGradient)
            {
                // With no area, no gradient brush is built, and the previous one, if any, is kept
                // until the control has a size.
                if (ClientRectangle.Width > 0)
                {
                    if (ClientRectangle.Height > 0)
                    {
                        // An angle of 90 runs the gradient top to bottom, and 0 runs it left to
                        // right, matching the bar's direction of growth.
                        if (displayOrientation == Enumerations.DisplayOrientations.Vertical)
                        {
                            brushValueGradient = new LinearGradientBrush(ClientRectangle, colourValueGradientPrimary,
                                colourValueGradientSecondary, 90.0f);
                        }
                        else
                        {
                            brushValueGradient = new LinearGradientBrush(ClientRectangle, colourValueGradientPrimary,
                                colourValueGradientSecondary, 0.0f);
                        }
                    }
                }
            }

            // Markers are recomputed for the new size before the repaint is requested.
            UpdateLimitPoints();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes unsubscription happen only once, while base.Dispose still runs on
            // every call.
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    UnsubscribeFromEvents();
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (lockDisplayitems)
            {
                // Check rectangle size dimensions
                var updateRectangle = ClientRectangle;
                var imageHeight = updateRectangle.Height;
                var imageWidth = updateRectangle.Width;
                // Nothing is drawn while the control has no area.
                if (imageHeight <= 0 || imageWidth <= 0)
                {
                    return;
                }

                // Check we have the required brushes
                if (brushValueSolid == null && brushValueGradient == null)
                {
                    return;
                }

                if (brushBackgroundSolid == null)
                {
                    return;
                }

                // After ClearDisplay, or before any value, the whole area shows only the
                // background colour.
                if (!showDisplayItems)
                {
                    e.Graphics.FillRectangle(brushBackgroundSolid, updateRectangle);
                    return;
                }

                // Draw parameter value
                if (useConditionalColouring)
                {
                    if (displayValueInCriticalRange)
                    {
                        e.Graphics.FillRectangle(brushCriticalValue, updateRectangle);
                    }
                    else if (displayValueInWarningRange)
                    {
                        e.Graphics.FillRectangle(brushWarningValue, updateRectangle);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(brushWithinRangeValue, updateRectangle);
                    }
                }
                else
                {
                    // Only foregroundBrushIsGradient decides between the two fills, so the choice
                    // follows the most recent SetDisplayColoursAndOrientation call.
                    if (foregroundBrushIsGradient)
                    {
                        e.Graphics.FillRectangle(brushValueGradient, updateRectangle);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(brushValueSolid, updateRectangle);
                    }
                }

                // Use background to create perceived value above or below zero
                if (useZeroValue)
                {
                    if (displayOrientation == Enumerations.DisplayOrientations.Vertical)
                    {
                        // Create background rectangle
                        var zeroY = imageHeight * ((MaximumPercentage - zeroPercentage) / MaximumPercentage);

                        // With a value of 80% the top 40 px and everything from y 100 down are
                        // covered, which leaves y 40 to 100 coloured.
                        if (displayValuePercentage > zeroPercentage)
                        {
                            var filledBackgroundHeight =
                                imageHeight * ((MaximumPercentage - displayValuePercentage) / MaximumPercentage);
                            var upperBackgroundRectangle =
                                new Rectangle(0, 0, imageWidth, (int) filledBackgroundHeight);
                            e.Graphics.FillRectangle(brushBackgroundSolid, upperBackgroundRectangle);
                            var lowerBackgroundRectangle = new Rectangle(0, (int) zeroY, imageWidth, imageHeight);
                            e.Graphics.FillRectangle(brushBackgroundSolid, lowerBackgroundRectangle);
                        }
                        else
                        {
                            // With a value of 20% the bottom 40 px (from y 160) and the top 100 px
                            // are covered, which leaves y 100 to 160 coloured.
                            var filledBackgroundHeight =
                                (int) (imageHeight * (displayValuePercentage / MaximumPercentage));
                            var lowerBackgroundRectangle = new Rectangle(0, imageHeight - filledBackgroundHeight,
                                imageWidth, filledBackgroundHeight);
                            e.Graphics.FillRectangle(brushBackgroundSolid, lowerBackgroundRectangle);

                            var upperBackgroundRectangle = new Rectangle(0, 0, imageWidth, (int) zeroY);
                            e.Graphics.FillRectangle(brushBackgroundSolid, upperBackgroundRectangle);
                        }
                    }
                    else
                    {
                        // Example: width 300 with zero at 50% gives zeroX = 150.
                        var zeroX = (int) (imageWidth * (zeroPercentage / MaximumPercentage));

                        // With a value of 80% the cover starts at x 240 (300 - 60) and a second
                        // cover spans 0 to 150, which leaves 150 to 240 coloured.
                        if (displayValuePercentage > zeroPercentage)
                        {
                            var filledBackgroundWidth =
                                (int) (imageWidth * ((MaximumPercentage - displayValuePercentage) / MaximumPercentage));
                            var leftBackgroundRectangle = new Rectangle(imageWidth - filledBackgroundWidth, 0,
                                imageWidth, imageHeight);
                            e.Graphics.FillRectangle(brushBackgroundSolid, leftBackgroundRectangle);
                            var rightBackgroundRectangle = new Rectangle(0, 0, zeroX, imageHeight);
                            e.Graphics.FillRectangle(brushBackgroundSolid, rightBackgroundRectangle);
                        }
                        else
                        {
                            // With a value of 20% the cover spans 0 to 60 and a second cover
                            // starts at zeroX, which leaves 60 to 150 coloured.
                            var filledBackgroundWidth = (int) (imageWidth * (displayValuePercentage / MaximumPercentage));
                            var rightBackgroundRectangle =
                                new Rectangle(0, 0, filledBackgroundWidth, imageHeight);
                            e.Graphics.FillRectangle(brushBackgroundSolid, rightBackgroundRectangle);

                            var leftBackgroundRectangle = new Rectangle(zeroX, 0, imageWidth, imageHeight);
                            e.Graphics.FillRectangle(brushBackgroundSolid, leftBackgroundRectangle);
                        }
                    }
                }
                else
                {
                    // Apply background to hide value over percentage
                    if (displayOrientation == Enumerations.DisplayOrientations.Vertical)
                    {
                        // Create background rectangle
                        var backgroundHeight = imageHeight * ((MaximumPercentage - displayValuePercentage) / MaximumPercentage);
                        var backgroundRectangle = new Rectangle(0, 0, imageWidth, (int) backgroundHeight);
                        e.Graphics.FillRectangle(brushBackgroundSolid, backgroundRectangle);
                    }
                    else
                    {
                        var backgroundWidth = imageWidth * ((MaximumPercentage - displayValuePercentage) / MaximumPercentage);
                        // Width 300 and a value of 30% give a cover from x 90 that is 211 px wide;
                        // the extra pixel covers any column left by truncating to int.
                        var backgroundRectangle = new Rectangle((int) (updateRectangle.Right - backgroundWidth), 0,
                            (int) backgroundWidth + 1, imageHeight);
                        e.Graphics.FillRectangle(brushBackgroundSolid, backgroundRectangle);
                    }
                }


                // Set the smoothing mode for the graphics in the bitmap
                e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // Set after the rectangle fills, so only the marker triangles are anti-aliased.
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Each white backing triangle is painted before its coloured marker, so only the
                // border remains visible. Warning markers are drawn before critical ones, so a
                // critical marker sits on top where the two overlap.
                if (showWarningLimitsMarkers)
                {
                    // Draw background triangles
                    e.Graphics.FillPolygon(Brushes.White, pointWarningMaximumBackground);
                    e.Graphics.FillPolygon(Brushes.White, pointWarningMinimumBackground);
                    // Draw warning limit markers
                    e.Graphics.FillPolygon(brushWarningValue, pointWarningMinimum);
                    e.Graphics.FillPolygon(brushWarningValue, pointWarningMaximum);
                }

                if (showCriticalLimitsMarkers)
                {
                    // Draw background triangles
                    e.Graphics.FillPolygon(Brushes.White, pointCriticalMaximumBackground);
                    e.Graphics.FillPolygon(Brushes.White, pointCriticalMinimumBackground);
                    // Draw critical limit markers
                    e.Graphics.FillPolygon(brushCriticalValue, pointCriticalMinimum);
                    e.Graphics.FillPolygon(brushCriticalValue, pointCriticalMaximum);
                }
            }
        }

        /// <summary>
        /// Base events are removed first, then this control's own size handler.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            SizeChanged -= HandleBlockBarControlSizeChanged;
        }

        /// <summary>
        /// The click position is ignored: the result is a clone of the one held model, or an empty
        /// list when there is none.
        /// </summary>
        protected override IReadOnlyList<ParameterSetModel> GetParameterSetModelsToDragBasedOnClick(int x, int y)
        {
            var result = new List<ParameterSetModel>();
            if (ParameterSetModel != null)
            {
                result.Add(ParameterSetModel.Clone());
            }

            return result;
        }

        /// <summary>
        /// Base drag-over handling runs only while no parameter is assigned.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            if (ParameterSetModel == null)
            {
                base.OnDragOver(e);
            }
        }

        /// <summary>
        /// A drag can start from anywhere on the bar, but only once a parameter is assigned.
        /// </summary>
        protected override bool ShouldStartDrag(int x, int y)
        {
            return ParameterSetModel != null;
        }

        /// <summary>
        /// Colours, limits and the last value are kept, and the next SetDisplayValue shows the bar
        /// again.
        /// </summary>
        public void ClearDisplay()
        {
            lock (lockDisplayitems)
            {
                showDisplayItems = false;
            }

            Invalidate();
        }

        public void SetDisplayColoursAndOrientation(string parameterColour,
            bool useGradientColour, bool useConditionalColours,
            Enumerations.DisplayOrientations displayOrientation, AtlasColor backgroundColour)
        {
            lock (lockDisplayitems)
            {
                // Marker points are not rebuilt here, so an orientation change moves the markers
                // only at the next resize or SetDisplayParameterLimits call.
                this.displayOrientation = displayOrientation;

                useConditionalColouring = useConditionalColours;

                // Apply background colour
                // Apply colours - Colours will be different for gradient and non gradient
                colourBackground = Color.FromArgb(backgroundColour.A, backgroundColour.R, backgroundColour.G,
                    backgroundColour.B);

                // The parameter colour is parsed as an HTML colour string, and both gradient ends
                // start from it.
                colourValueGradientPrimary = ColorTranslator.FromHtml(parameterColour);
                colourValueGradientSecondary = ColorTranslator.FromHtml(parameterColour);

                // Background brush
                brushBackgroundSolid = new SolidBrush(colourBackground);

                // Are we to display a gradient?
                if (!useGradientColour)
                {
                    foregroundBrushIsGradient = false;
                    // Any earlier gradient brush stays in its field but is not used while the flag
                    // is false.
                    brushValueSolid = new SolidBrush(colourValueGradientPrimary);
                }
                else
                {
                    // Create gradient fill brush
                    foregroundBrushIsGradient = true;

                    // Create gradient brushes

                    // Lighten up second color.
                    colourValueGradientSecondary = ControlPaint.Light(colourValueGradientSecondary);

                    // If the control has no area yet, the gradient brush is built by the
                    // size-change handler instead.
                    if (ClientRectangle.Width > 0)
                    {
                        if (ClientRectangle.Height > 0)
                        {
                            if (this.displayOrientation == Enumerations.DisplayOrientations.Vertical)
                            {
                                brushValueGradient = new LinearGradientBrush(ClientRectangle,
                                    colourValueGradientPrimary, colourValueGradientSecondary, 90.0f);
                            }
                            else
                            {
                                brushValueGradient = new LinearGradientBrush(ClientRectangle,
                                    colourValueGradientPrimary, colourValueGradientSecondary, 0.0f);
                            }
                        }
                    }
                }

                // Create critical value indicator brushes
                brushCriticalValue = new SolidBrush(Color.Red);
                brushWarningValue = new SolidBrush(Color.DodgerBlue);
                brushWithinRangeValue = new SolidBrush(Color.ForestGreen);
            }

            Invalidate();
        }

        public void SetDisplayParameterLimits(bool showCriticalLimits, bool showWarningLimits,
            double criticalMinPercentage, double criticalMaxPercentage,
            double warningMinPercentage, double warningMaxPercentage,
            bool useZeroValuePercentage, double zeroValuePercentage)
        {
            lock (lockDisplayitems)
            {
                showCriticalLimitsMarkers = showCriticalLimits;
                showWarningLimitsMarkers = showWarningLimits;
                // The percentages must be stored before UpdateLimitPoints, which reads them.
                displayValueCriticalMaximumPercentage = criticalMaxPercentage;
                displayValueCriticalMinimumPercentage = criticalMinPercentage;
                displayValueWarningMaximumPercentage = warningMaxPercentage;
                displayValueWarningMinimumPercentage = warningMinPercentage;

                UpdateLimitPoints();

                // The zero settings are read only by OnPaint, so setting them after the marker
                // update is harmless.
                useZeroValue = useZeroValuePercentage;
                zeroPercentage = zeroValuePercentage;
            }

            Invalidate();
        }

        /// <summary>
        /// Values outside 0 to 100 are dropped without error, so a call with 100.5 leaves the
        /// previous value and flags on screen.
        /// </summary>
        public void SetDisplayValue(double newDisplayValuePercentage, bool inCriticalRegion,
            bool inWarningRegion)
        {
            // Reject value out of range
            if (newDisplayValuePercentage < 0.0 || newDisplayValuePercentage > MaximumPercentage)
            {
                return;
            }

            lock (lockDisplayitems)
            {
                // Apply value
                displayValuePercentage = newDisplayValuePercentage;
                displayValueInCriticalRange = inCriticalRegion;
                displayValueInWarningRange = inWarningRegion;

                showDisplayItems = true;
            }

            Invalidate();
        }
    }
}
