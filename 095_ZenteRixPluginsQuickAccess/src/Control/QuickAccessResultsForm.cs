/*
 * Shows a borderless, owner-drawn list of search results for the owning QuickAccessForm and turns
 * mouse and keyboard input into a selection. UpdateResults takes the result sequence, resets the
 * selection to the first item, measures the visible rows with GDI to size the form, and requests a
 * repaint. OnPaint then draws up to 25 rows with GDI text and GDI+ icons and records a hit
 * rectangle for each row. Hovering and SelectNext move the highlight. A click hides the form,
 * stores the clicked item's ResultKey and raises the event that matches the current display mode.
 * The result data, counts and hit rectangles are read and written under one lock object.
 */
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.QuickAccess.Interfaces;
using ZenteRix.Plugins.QuickAccess.Models;
using ZenteRix.Plugins.QuickAccess.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenteRix.Plugins.QuickAccess.Control
{
    /// <summary>
    /// Created with no border and no taskbar entry. OnPaint draws nothing until UpdateResults has
    /// supplied a result sequence, because searchResultData starts null.
    /// </summary>
    internal class QuickAccessResultsForm : Form
    {
        /// <summary>
        /// Indexed with ElementAt. Unless the sequence is a list, ElementAt walks it from the start
        /// on every call.
        /// </summary>
        private IEnumerable<QuickAccessStructs.ResultsDisplayItem> searchResultData;

        /// <summary>
        /// One rectangle per painted row, rebuilt on every paint, so index i matches result i. The
        /// list is empty until the first paint, and the mouse handlers ignore input while it is
        /// empty.
        /// </summary>
        private readonly List<Rectangle> displayItemLocationRectangles;

        /// <summary>
        /// Decides which icon each row gets and which click event is raised.
        /// </summary>
        private QuickAccessForm.DisplayMode quickAccessDisplayMode;

        /// <summary>
        /// Widest right-hand text among the measured rows. OnPaint uses it to right-align the
        /// right-hand column.
        /// </summary>
        private int maxStringWidthDescriptionText;

        /// <summary>
        /// Widest left-hand text among the measured rows, which fixes where the right-hand column
        /// is placed.
        /// </summary>
        private int maxStringWidthNameText;

        /// <summary>
        /// The smaller of the result count and 25. For example, 40 results give 25 rows and 3
        /// results give 3 rows.
        /// </summary>
        private int numberOfItemsToShow;

        /// <summary>
        /// Count supplied by the caller. It limits clicks and keyboard movement and can be larger
        /// than the number of rows drawn.
        /// </summary>
        private int searchResultCount;

        /// <summary>
        /// Tallest measured text plus 10 pixels. For example, 13-pixel text gives 23-pixel rows.
        /// </summary>
        private int rowHeight;

        /// <summary>
        /// Caps both the rows painted and the height the form is sized to.
        /// </summary>
        private const int MaxNumberOfItemsToShow = 25;

        /// <summary>
        /// Vertical offset of the first row from the top of the client area.
        /// </summary>
        private const int TopPaddingToFirstItem = 8;

        private const int RowItemHeightPaddingRequired = 10;

        private const int RowItemHeightPaddingTopBottom = 5;

        /// <summary>
        /// X position of the left-hand text, leaving room for the 16-pixel icon drawn at
        /// ImagePaddingLhs.
        /// </summary>
        private const int PaddingRequiredForIcons = 34;

        /// <summary>
        /// Added to the gap between the left and right text columns when the right-hand x is
        /// computed.
        /// </summary>
        private const int PaddingRequiredBetweenItems = 40;

        private const int ImagePaddingLhs = 7;

        /// <summary>
        /// Icons are drawn this many pixels above the top of the row's text.
        /// </summary>
        private const int ImageOffsetTop = 1;

        /// <summary>
        /// Colours are held as Win32 COLORREF values from ColorTranslator.ToWin32 so they can go
        /// straight to the GDI calls. The uint ones feed CreateSolidBrush and are cast to int where
        /// SetBkColor needs them.
        /// </summary>
        private readonly uint winColourDisplayAreaBackground = (uint) ColorTranslator.ToWin32(Color.FromArgb(255, 27, 27, 28));

        private readonly uint winColourSelectedItemBackground = (uint) ColorTranslator.ToWin32(Color.Gray);

        private readonly int winColourSelectedItemForeground = ColorTranslator.ToWin32(Color.White);

        private readonly uint winColourUnderlining = (uint) ColorTranslator.ToWin32(Color.LimeGreen);

        private readonly int winColourDefaultTextRhs = ColorTranslator.ToWin32(Color.FromArgb(255, 94, 94, 94));

        private readonly int winColourDefaultTextLhs = ColorTranslator.ToWin32(Color.Silver);

        /// <summary>
        /// Shared by UpdateResults, OnPaint, SelectNext and the mouse handlers, so the results,
        /// counts and hit rectangles are never replaced while being read.
        /// </summary>
        private readonly object displayItemsLock = new object();

        /// <summary>
        /// Reusable output buffer passed by ref to GetTextExtentPoint. It holds only the latest
        /// measurement.
        /// </summary>
        private Size tempStringSize = new Size(0, 0);

        public QuickAccessResultsForm()
        {
            this.InitializeComponent();

            // OnPaint draws directly on the Graphics HDC, so this buffering applies to the GDI
            // text output too.
            this.DoubleBuffered = true;

            this.displayItemLocationRectangles = new List<Rectangle>();

            // These handlers are detached again when the form closes.
            this.FormClosing += this.HandleQuickAccessResultsFormFormClosing;

            this.KeyDown += this.HandleQuickAccessResultsFormKeyDown;

            this.MouseDown += this.HandleQuickAccessResultsFormMouseDown;

            this.MouseUp += this.HandleQuickAccessResultsFormMouseUp;

            this.MouseMove += this.HandleQuickAccessResultsFormMouseOver;
        }

        /// <summary>
        /// Unhooks the handlers attached in the constructor when the form is closing.
        /// </summary>
        private void HandleQuickAccessResultsFormFormClosing(object sender, FormClosingEventArgs e)
        {
            this.FormClosing -= this.HandleQuickAccessResultsFormFormClosing;

            this.KeyDown -= this.HandleQuickAccessResultsFormKeyDown;

            this.MouseDown -= this.HandleQuickAccessResultsFormMouseDown;

            this.MouseUp -= this.HandleQuickAccessResultsFormMouseUp;
        }

        private void HandleQuickAccessResultsFormKeyDown(object sender, KeyEventArgs e)
        {
            // Escape only hides the form, so its results remain and UpdateResults can reuse it.
            if (e.KeyCode == Keys.Escape)
            {
                this.Visible = false;
            }
        }

        /// <summary>
        /// Maps the pointer to a row through the hit rectangles from the last paint, then hides the
        /// form, records the row's ResultKey and raises the event for the current mode. In
        /// CreateFunction mode SelectedResult is set but no event is raised.
        /// </summary>
        private void HandleQuickAccessResultsFormMouseDown(object sender, MouseEventArgs e)
        {
            lock (this.displayItemsLock)
            {
                if (this.displayItemLocationRectangles.Count == 0)
                {
                    return;
                }

                var selectionIndex = -1;

                for (var i = 0; i < this.displayItemLocationRectangles.Count; i++)
                {
                    // The first rectangle containing the point wins.
                    if (this.displayItemLocationRectangles[i].IsLocationInsideRectangle(e.X, e.Y))
                    {
                        selectionIndex = i;
                        break;
                    }
                }

                // Clicks outside every row, or on a row past the reported result count, do
                // nothing.
                if ((selectionIndex == -1) || (selectionIndex >= this.searchResultCount))
                {
                    return;
                }

                // The form is hidden before any event is raised, so handlers already see it
                // hidden.
                this.Visible = false;

                // For example, with the first row at 8 and a row height of 23, a click at y 20
                // falls in row 0 (8 to 31) and selects the first result.
                this.SelectedResult = this.searchResultData.ElementAt(selectionIndex).ResultKey;

                // ParameterClicked and NewActionClicked receive the row index, while UrlClicked
                // receives the ResultKey string.
                if (this.quickAccessDisplayMode == QuickAccessForm.DisplayMode.SearchParameters)
                {
                    if (this.ParameterClicked != null)
                    {
                        this.ParameterClicked(this, selectionIndex);
                    }
                }

                if (this.quickAccessDisplayMode == QuickAccessForm.DisplayMode.SearchWebFavourites)
                {
                    if (this.UrlClicked != null)
                    {
                        this.UrlClicked(this, this.SelectedResult);
                    }
                }

                if (this.quickAccessDisplayMode == QuickAccessForm.DisplayMode.PerformAction)
                {
                    this.SelectedResult = this.searchResultData.ElementAt(selectionIndex).ResultKey;

                    if (this.NewActionClicked != null)
                    {
                        this.NewActionClicked(this, selectionIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the highlight to the row under the pointer and repaints. Moving over an empty area
        /// leaves the selection unchanged.
        /// </summary>
        private void HandleQuickAccessResultsFormMouseOver(object sender, MouseEventArgs e)
        {
            lock (this.displayItemsLock)
            {
                if (this.displayItemLocationRectangles.Count == 0)
                {
                    return;
                }

                for (var i = 0; i < this.displayItemLocationRectangles.Count; i++)
                {
                    if (this.displayItemLocationRectangles[i].IsLocationInsideRectangle(e.X, e.Y))
                    {
                        this.SelectedIndex = i;
                        this.Invalidate();
                        return;
                    }
                }
            }
        }

        private void HandleQuickAccessResultsFormMouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Fills the background, then draws each visible row's highlight, left text and right text
        /// with GDI through the Graphics HDC. Icons are collected and drawn with GDI+ only after
        /// the HDC is released, since Graphics methods cannot be used while the HDC is held.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            lock (this.displayItemsLock)
            {
                var height = this.ClientRectangle.Height;
                var width = this.ClientRectangle.Width;

                // A client area of two pixels or less in either direction is not drawn.
                if ((height <= 2) || (width <= 2))
                {
                    return;
                }

                if (this.searchResultData == null)
                {
                    return;
                }

                var topPosition = QuickAccessResultsForm.TopPaddingToFirstItem;

                // Get the HDC and convert to object variables.
                var hdc = e.Graphics.GetHdc();
                var hFont = this.Font.ToHfont();
                // Selecting the form's font makes TextOut and GetTextExtentPoint use the same font
                // that UpdateResults measured with. The previous font is kept so it can be
                // restored.
                var hOldFont = GdiHelper.SelectObject(hdc, hFont);

                // Context
                var hTextUnderlineBrush = GdiHelper.CreateSolidBrush(this.winColourUnderlining);
                var hHighlightedItemBrush = GdiHelper.CreateSolidBrush(this.winColourSelectedItemBackground);

                // Background area
                var hMainRect = GdiHelper.CreateRectRgn(1, 1, width - 1, height - 1);
                var hDisplayAreaBackgroundBrush = GdiHelper.CreateSolidBrush(this.winColourDisplayAreaBackground);
                GdiHelper.FillRgn(hdc, hMainRect, hDisplayAreaBackgroundBrush);
                GdiHelper.DeleteObject(hDisplayAreaBackgroundBrush);
                GdiHelper.DeleteObject(hMainRect);

                // Clear
                this.displayItemLocationRectangles.Clear();

                // Image dictionary
                var imageDictionary = new Dictionary<Point, Image>();

                // For each item to display
                for (var x = 0; x < this.numberOfItemsToShow; x++)
                {
                    // x stays below numberOfItemsToShow, which never exceeds the result count.
                    var displayItem = this.searchResultData.ElementAt(x);

                    // Add to location storage
                    var locationRect = new Rectangle(0, topPosition, width, this.rowHeight);
                    this.displayItemLocationRectangles.Add(locationRect);

                    // Highlight
                    if (x == this.SelectedIndex)
                    {
                        // The band is shifted 5 pixels above the text top. For example, a row at 8
                        // with height 23 is filled from 3 to 26.
                        var hHighlightRect = GdiHelper.CreateRectRgn(0, topPosition - 5, width, (topPosition + this.rowHeight) - 5);
                        GdiHelper.FillRgn(hdc, hHighlightRect, hHighlightedItemBrush);
                        GdiHelper.DeleteObject(hHighlightRect);

                        // Colours for selected item

                        // Set background colour
                        GdiHelper.SetBkColor(hdc, (int) this.winColourSelectedItemBackground);

                        // Set foreground colour
                        GdiHelper.SetTextColor(hdc, this.winColourSelectedItemForeground);
                    }
                    else
                    {
                        // Set background colour
                        GdiHelper.SetBkColor(hdc, (int) this.winColourDisplayAreaBackground);

                        // Set foreground colour
                        GdiHelper.SetTextColor(hdc, this.winColourDefaultTextLhs);
                    }

                    // Add the appropriate icon if required.
                    // For favourites in Search mode use the favourite icon
                    if (this.quickAccessDisplayMode == QuickAccessForm.DisplayMode.SearchWebFavourites)
                    {
                        // Only the point and image are stored here; drawing waits until the HDC is
                        // released.
                        var imagePoint = new Point(QuickAccessResultsForm.ImagePaddingLhs, topPosition - QuickAccessResultsForm.ImageOffsetTop);

                        if (x == this.SelectedIndex)
                        {
                            imageDictionary.Add(imagePoint, Resources.WebSiteHighlighted_16x16);
                        }
                        else
                        {
                            imageDictionary.Add(imagePoint, Resources.WebSite_16x16);
                        }
                    }
                    
                    else if (this.quickAccessDisplayMode == QuickAccessForm.DisplayMode.PerformAction || this.quickAccessDisplayMode == QuickAccessForm.DisplayMode.SearchParameters || this.quickAccessDisplayMode ==QuickAccessForm.DisplayMode.CreateFunction)
                    {
                        // Get the image data and create an image based on this data.
                        if (displayItem.ImageDataLhsBytes != null)
                        {
                            var imagePoint = new Point(QuickAccessResultsForm.ImagePaddingLhs, topPosition - QuickAccessResultsForm.ImageOffsetTop);

                            var displayBitmap =
                                (Bitmap) new ImageConverter().ConvertFrom(displayItem.ImageDataLhsBytes);

                            imageDictionary.Add(imagePoint, displayBitmap);
                        }
                    }

                    // For correct performance on Windows 8.1 and above must use the GDI
                    // because GDI with DoubleBuffered works. Drawstring will be hi definition but take 
                    // 400 ms to refresh on screen 1920 x 1080 this is with multiple layers blend etc.
                    GdiHelper.TextOut(hdc,
                        QuickAccessResultsForm.PaddingRequiredForIcons, topPosition,
                        displayItem.DisplayedValueLhs,
                        displayItem.DisplayedValueLhsLength);

                    // Colours for TextRhs

                    // Set foreground colour
                    if (x == this.SelectedIndex)
                    {
                        GdiHelper.SetTextColor(hdc, this.winColourSelectedItemForeground);
                    }
                    else
                    {
                        GdiHelper.SetTextColor(hdc, this.winColourDefaultTextRhs);
                    }

                    // Each right-hand string is measured again here so its x can be chosen to
                    // right-align it.
                    var displayedTextLengthRhs = displayItem.DisplayedValueRhs.Length;

                    GdiHelper.GetTextExtentPoint(hdc, displayItem.DisplayedValueRhs, displayedTextLengthRhs,
                        ref this.tempStringSize);

                    // Example: with a widest right text of 100, this text 60 and a widest left
                    // text of 150, diffRhs is 40 + 40 + 34 = 114, so x is 264 and the text ends at
                    // 324, the same right edge for every row.
                    var diffRhs = this.maxStringWidthDescriptionText - this.tempStringSize.Width;

                    diffRhs += QuickAccessResultsForm.PaddingRequiredBetweenItems + 34;

                    GdiHelper.TextOut(
                        hdc,
                        this.maxStringWidthNameText + diffRhs,
                        topPosition,
                        displayItem.DisplayedValueRhs,
                        displayedTextLengthRhs);

                    // Add the row height
                    topPosition += this.rowHeight;
                }

                // Cleanup GDI
                GdiHelper.DeleteObject(hHighlightedItemBrush);

                GdiHelper.DeleteObject(hTextUnderlineBrush);

                // Reselect the original font and delete the one built by ToHfont, done before the
                // HDC goes back to the Graphics.
                GdiHelper.SelectObject(hdc, hOldFont);

                GdiHelper.DeleteObject(hFont);

                // The HDC must be released before the GDI+ DrawImage calls below.
                e.Graphics.ReleaseHdc(hdc);

                foreach (var image in imageDictionary)
                {
                    // Each image is scaled into a 16 by 16 box at its stored point.
                    e.Graphics.DrawImage(image.Value, new Rectangle(image.Key.X, image.Key.Y, 16, 16));
                }
            }
        }

        /// <summary>
        /// ResultKey of the current selection. UpdateResults sets it to null when there are no
        /// results.
        /// </summary>
        public string SelectedResult
        {
            get;
            set;
        }

        /// <summary>
        /// OnPaint highlights the row equal to this value. A value outside the drawn rows
        /// highlights nothing.
        /// </summary>
        public int SelectedIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Used when the user presses the up or down keys.
        /// </summary>
        /// <param name="moveDown"></param>
        public void SelectNext(bool moveDown)
        {
            lock (this.displayItemsLock)
            {
                if (this.searchResultData == null)
                {
                    return;
                }

                var indexChanged = false;

                // Moving down past the last result wraps to the first. For example, with a count
                // of 3, index 2 becomes 0.
                if (moveDown)
                {
                    if (this.SelectedIndex < (this.searchResultCount - 1))
                    {
                        this.SelectedIndex = this.SelectedIndex + 1;
                        indexChanged = true;
                    }
                    else if (this.SelectedIndex == (this.searchResultCount - 1))
                    {
                        this.SelectedIndex = 0;
                        indexChanged = true;
                    }
                }

                if (!moveDown)
                {
                    // At the top the index stays at 0 and focus goes back to the owner's textbox
                    // instead of wrapping.
                    if (this.SelectedIndex > 0)
                    {
                        this.SelectedIndex = this.SelectedIndex - 1;
                        indexChanged = true;
                    }
                    else if (this.SelectedIndex == 0)
                    {
                        // Allow going back to textbox when press up at top of results list
                        var parent = (QuickAccessForm) this.Owner;

                        // Without an owner, the method returns without repainting.
                        if (parent == null)
                        {
                            return;
                        }

                        parent.SetFocusOnTextbox();
                    }
                }

                // SelectedResult changes only when the index actually moved.
                if (indexChanged)
                {
                    this.SelectedResult = this.searchResultData.ElementAt(this.SelectedIndex).ResultKey;
                }
            }

            // The repaint request is made after the lock is released.
            this.Invalidate();
        }

        /// <summary>
        /// Replaces the results, resets the selection to the first item, and either hides the form
        /// or measures the visible rows to set the row height and form size. resultCount is taken
        /// as the length of resultData.
        /// </summary>
        public void UpdateResults(
                IEnumerable<QuickAccessStructs.ResultsDisplayItem> resultData,
                int resultCount,
                QuickAccessForm.DisplayMode displayMode)
        {
            lock (this.displayItemsLock)
            {
                this.SelectedIndex = 0;

                this.searchResultData = resultData;

                this.searchResultCount = resultCount;

                this.quickAccessDisplayMode = displayMode;

                // With no results the form is hidden and the earlier layout values are left
                // unchanged.
                if (this.searchResultCount == 0)
                {
                    this.Visible = false;

                    this.SelectedResult = null;

                    return;
                }

                // Select first result
                this.SelectedResult = this.searchResultData.ElementAt(this.SelectedIndex).ResultKey;

                // Only the rows that will be drawn are measured and counted in the height.
                this.numberOfItemsToShow = Math.Min(this.searchResultCount, QuickAccessResultsForm.MaxNumberOfItemsToShow);

                // Get largest width of any of the resulting data.
                var maxWidthOfLhs = 0;
                var maxWidthOfRhs = 0;
                var maxHeightOfText = 0;

                // A temporary Graphics with the form's font gives the same text extents that
                // OnPaint will see.
                using (var graphics = this.CreateGraphics())
                {
                    var hdc = graphics.GetHdc();
                    var hFont = this.Font.ToHfont();
                    var hOldFont = GdiHelper.SelectObject(hdc, hFont);

                    var count = 0;

                    foreach (var resultItem in this.searchResultData)
                    {
                        // Empty strings are skipped. If every measured text is empty, the height
                        // stays 0 and rows are 10 pixels tall.
                        if (!String.IsNullOrEmpty(resultItem.DisplayedValueLhs))
                        {
                            GdiHelper.GetTextExtentPoint(
                                hdc,
                                resultItem.DisplayedValueLhs,
                                resultItem.DisplayedValueLhsLength,
                                ref this.tempStringSize);

                            if (this.tempStringSize.Width > maxWidthOfLhs)
                            {
                                maxWidthOfLhs = this.tempStringSize.Width;
                            }

                            if (this.tempStringSize.Height > maxHeightOfText)
                            {
                                maxHeightOfText = this.tempStringSize.Height;
                            }
                        }

                        if (!String.IsNullOrEmpty(resultItem.DisplayedValueRhs))
                        {
                            GdiHelper.GetTextExtentPoint(
                                hdc,
                                resultItem.DisplayedValueRhs,
                                resultItem.DisplayedValueRhs.Length,
                                ref this.tempStringSize);

                            if (this.tempStringSize.Width > maxWidthOfRhs)
                            {
                                maxWidthOfRhs = this.tempStringSize.Width;
                            }
                        }

                        count++;

                        // Measuring stops after the visible rows, so items past them do not widen
                        // the form.
                        if (count >= this.numberOfItemsToShow)
                        {
                            break;
                        }
                    }

                    GdiHelper.SelectObject(hdc, hOldFont);

                    GdiHelper.DeleteObject(hFont);

                    graphics.ReleaseHdc(hdc);
                }

                this.maxStringWidthNameText = maxWidthOfLhs;

                this.maxStringWidthDescriptionText = maxWidthOfRhs;

                // Example: 13-pixel text gives 13 + 10 = 23.
                this.rowHeight = maxHeightOfText + QuickAccessResultsForm.RowItemHeightPaddingRequired;
                
                // Example: 3 rows of 23 pixels give 8 + 69 = 77.
                this.Height = QuickAccessResultsForm.TopPaddingToFirstItem + (this.numberOfItemsToShow * this.rowHeight);

                // Example: a left width of 150 and a right width of 100 give 74 + 34 + 150 + 100 =
                // 358, which matches the right text edge OnPaint computes plus 34.
                this.Width = 74 + QuickAccessResultsForm.PaddingRequiredForIcons + maxWidthOfLhs + maxWidthOfRhs;
            }

            this.Invalidate();
        }

        /// <summary>
        /// These events are raised from the mouse-down handler while the lock is held.
        /// </summary>
        public event EventHandler<int> ParameterClicked;
        public event EventHandler<string> UrlClicked;
        public event EventHandler<int> NewActionClicked;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // QuickAccessResultsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((byte)(64)), ((byte)(64)), ((byte)(64)));
            this.ClientSize = new System.Drawing.Size(340, 342);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "QuickAccessResultsForm";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.ShowInTaskbar = false;
            this.Text = "ResultsForm";
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Designer container. InitializeComponent never assigns it, so it stays null.
        /// </summary>
        private System.ComponentModel.IContainer components;
    }
}
