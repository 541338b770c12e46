/*
 * Lays out formula strings as rectangles in rows, filling left to right and then moving down.
 * GetStackedWrappingLayout measures each string with the given font, then repeatedly asks
 * HowManyFitInRow how many of the remaining widths fit on the next row. It places that group and
 * moves down by the tallest formula's height plus the vertical margin. A row holding one formula
 * is centred. A row holding several splits its leftover width, found through TotalWidth, equally
 * among them, and every rectangle gets the same height.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    /// <summary>
    /// Helper methods for arranging formula text in to layouts.
    /// </summary>
    internal static class BestFitLineFormulaHelper
    {
        /// <summary>
        /// Gap between rows; it is also added to every rectangle's height.
        /// </summary>
        private const int VerticalMargin = 5;
        /// <summary>
        /// Spacing between formulas, used both by the fit test and by TotalWidth.
        /// </summary>
        private const int HorizontalMargin = 20;
        private const int MaximumFormulasPerRow = 3;

        /// <summary>
        /// Layout formulae frorm left to right and downwards.
        /// </summary>
        /// <param name="formulae"></param>
        /// <param name="startPoint"></param>
        /// <param name="displayWidth"></param>
        /// <param name="graphics"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public static IList<GraphicsRectangle> GetStackedWrappingLayout(IList<string> formulae, GraphicsPoint startPoint,
            int displayWidth, IGraphics graphics, IGraphicsFont font)
        {
            List<GraphicsRectangle> rectangles = new List<GraphicsRectangle>();
            IList<GraphicsSize> formualaSizes = GetFormualSizes(formulae, graphics, font);
            int nextRow = startPoint.Y;
            int[] widths = formualaSizes.Select(a => a.Width).ToArray();
            // Max throws on an empty sequence, so empty input falls back to 0 and produces an
            // empty list.
            int maxHeight = formualaSizes.Any() ? formualaSizes.Max(a => a.Height) : 0;
            int height = maxHeight + VerticalMargin;
            // consume formulae
            int i = 0;
            while (i < widths.Length)
            {
                // HowManyFitInRow returns at least 1 while formulas remain, so i always advances
                // and the loop ends.
                int howMany = HowManyFitInRow(widths, i, displayWidth);
                if (howMany == 1)
                {
                    // Centres the lone formula across displayWidth; this branch does not use
                    // startPoint.X.
                    int emptySpace = displayWidth / 2 - (widths[i]/2);
                    rectangles.Add(new GraphicsRectangle(new GraphicsPoint(emptySpace, nextRow), new GraphicsSize(widths[i], height)));
                }
                else
                {
                    // Example: displayWidth 300 with widths 100,100,100 fits two; TotalWidth gives
                    // 100+20+100=220, so emptySpace=(300-220)/2=40.
                    int emptySpace = (displayWidth - TotalWidth(widths, i, howMany)) / howMany;
                    int nextX = startPoint.X;
                    for (int j = 0; j < howMany; j++)
                    {
                        // Each rectangle is widened by emptySpace and nextX advances by that
                        // widened width, so the rectangles sit edge to edge; the example gives
                        // x=start+40 and x=start+180, each 140 wide.
                        int width = widths[i + j] + emptySpace;
                        int x = nextX + emptySpace;
                        rectangles.Add(new GraphicsRectangle(new GraphicsPoint(x, nextRow), new GraphicsSize(width, height)));
                        nextX += width;
                    }
                }

                i += howMany;
                nextRow += maxHeight + VerticalMargin;
            }


            return rectangles;
        }

        private static IList<GraphicsSize> GetFormualSizes(IEnumerable<string> formulae, IGraphics graphics, IGraphicsFont font)
        {
            List<GraphicsSize> sizes = new List<GraphicsSize>();
            foreach (string formula in formulae)
            {
                sizes.Add(font.MeasureText(graphics, formula));
            }

            return sizes;
        }

        private static int HowManyFitInRow(int[] textWidths, int startIndex, int displayWidth, int maximumPerRow = MaximumFormulasPerRow)
        {
            int totalWidth = 0;
            int getHowManyFit = 0;
            for (int i = startIndex; i < textWidths.Length; i++)
            {
                totalWidth += textWidths[i];
                // Reserves one margin for each formula already counted plus the one being tried.
                int totalAvailableWidth = displayWidth - ((getHowManyFit + 1) * HorizontalMargin);
                if (totalWidth <= totalAvailableWidth)
                {
                    getHowManyFit += 1;
                }
                else
                {
                    // A formula wider than the display is still given its own row, so the caller
                    // keeps making progress.
                    if (getHowManyFit == 0)
                    {
                        getHowManyFit += 1;
                    }

                    break;
                }

                if (getHowManyFit == maximumPerRow)
                {
                    break;
                }
            }

            return getHowManyFit;
        }

        private static int TotalWidth(int[] widths, int startIndex, int length)
        {
            int totalWidth = 0;
            int i = 0;
            for (int j = startIndex; j < startIndex + length; j++)
            {
                totalWidth += widths[j];
                // Margins go only between items, so n items add n-1 margins.
                if (i > 0)
                {
                    totalWidth += HorizontalMargin;
                }

                i++;
            }

            return totalWidth;
        }
    }
}
