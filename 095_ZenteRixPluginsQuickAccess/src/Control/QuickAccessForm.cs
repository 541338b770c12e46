/*
 * A borderless pop-up search box whose behaviour depends on the active display: it finds
 * parameters to add to that display, finds web favourites to open, lists actions to run, or turns
 * typed text such as "name = expression;" into a new function. Keystrokes in the text box drive
 * it. Text changes pick the mode and rerun the matching search, whose results go to an owned
 * QuickAccessResultsForm shown beneath, and Enter or a click there comes back through
 * SelectResultItem. The shared field displayMode decides which search runs and what a selection
 * does, and SetQuickAccessActiveDisplayAndMode is called after each change to it so the labels,
 * icon, target session and size follow. Function text goes through ValidateFunction, which maps
 * words to parameter identifiers, then CreateFunction, which validates, estimates output bounds
 * and optionally builds and announces the function.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZenteRix.Api;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Search;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.QuickAccess.Models;
using ZenteRix.Plugins.QuickAccess.Properties;
using ZenteRix.Plugins.WebBrowser.Common;

namespace ZenteRix.Plugins.QuickAccess.Control
{
    public class QuickAccessForm : Form
    {
        /// <summary>
        /// Layout offsets in pixels, used only by SizeUIElementsAndForm, which repositions the
        /// designer-placed controls relative to labelActiveMode and derives the form's size from
        /// the search panel.
        /// </summary>
        private const int FormWidthPadding = 36;
        private const int FormHeightPadding = 8;
        private const int IconLeftPadding = 7;
        private const int IconTopPadding = 5;
        private const int LabelTopPadding = 4;
        private const int LabelActiveModeLeftPadding = 4;
        private const int PanelSearchBackgroundHeightPadding = 7;
        private const int PanelSearchBorderHeightPadding = 9;
        private const int PanelSearchBorderLeftPadding = 30;
        private const int PanelSearchBorderTopPadding = 2;

        /// <summary>
        /// Limit handed to the parameter filter service on each parameter search; web favourite and
        /// action searches do not use it.
        /// </summary>
        private const int MaxNumberOfItemsToShow = 25;
        /// <summary>
        /// The full list of actions supplied by the caller; action searches filter it in its own
        /// order, and PerformAction selections look items up in it by ResultKey.
        /// </summary>
        private readonly List<QuickAccessStructs.ResultsDisplayItem> actionResultDisplayItems;
        private readonly IActiveDisplayManager activeDisplayManager;

        /// <summary>
        /// Same colour as the labels' background; OnPaint fills the client area with it inside a
        /// 1-pixel margin.
        /// </summary>
        private readonly SolidBrush brushBackground = new SolidBrush(Color.FromArgb(255, 45, 45, 48));
        /// <summary>
        /// Shared by the function paths: it finds the word being typed, splits function text into
        /// names and is the unit of whole-word replacement. In "speed2 = rpm * 2" it matches
        /// "speed2" and "rpm" but not the lone "2", because a match must start with a letter.
        /// </summary>
        private readonly Regex regexPattern = new Regex(@"( [^\W_\d]              # starting with a letter, followed by a run of either...
                  ( [^\W_\d] |          # more letters or
                    [-_\d]              # -, _, or digit 
                )*
              )", RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled);
        /// <summary>
        /// Results pop-up owned by this form; it is created hidden in the constructor and shown or
        /// hidden by PerformSearch.
        /// </summary>
        internal readonly QuickAccessResultsForm FormResults;
        private readonly IFunctionConstants functionConstants;
        private readonly IFunctionsFactory functionsFactory;
        private readonly IFunctionService functionService;
        private readonly Api.Core.Diagnostics.ILogger logger;
        /// <summary>
        /// Searchable parameters per composite session container; every lookup is keyed by
        /// targetDisplaySessionIdentifier, so a missing entry means no parameter results.
        /// </summary>
        private readonly Dictionary<Api.Core.Sessions.CompositeSessionContainerIdentifier, List<IParameterSetSearch>> parameterCollection;
        private readonly IParameterFilterService parameterFilterService;
        private readonly Api.Core.Signals.ISignalBus signalBus;
        /// <summary>
        /// Reused across searches: restarted at the start of each timed search and stopped before
        /// its duration goes into the status label.
        /// </summary>
        private readonly Stopwatch stopwatchSearchDuration;
        private readonly IList<FavoriteItem> webFavouritesCollection;
        /// <summary>
        /// Current mode, read by PerformSearch, SelectResultItem and ValidateFunction and
        /// reconciled with the active display by SetQuickAccessActiveDisplayAndMode.
        /// </summary>
        private DisplayMode displayMode;
        /// <summary>
        /// Session container of the active display, set only when that display has a controller; it
        /// keys parameter lookups and is copied into each ParameterToAdd.
        /// </summary>
        private Api.Core.Sessions.CompositeSessionContainerIdentifier targetDisplaySessionIdentifier;
        private IContainer components;
        private TextBox textBoxSearch;
        private Panel panelSearchBorder;
        private Panel panelSearchBackground;
        private Label labelActiveMode;
        private Label labelActiveDisplay;
        private PictureBox pictureBoxSearchLhs;
        private Label labelStatus;
        private PictureBox pictureBoxCloseForm;

        internal QuickAccessForm(
            Dictionary<Api.Core.Sessions.CompositeSessionContainerIdentifier, List<IParameterSetSearch>> parameterCollection,
            IList<FavoriteItem> webFavourites,
            List<QuickAccessStructs.ResultsDisplayItem> actionResultDisplayItems,
            IActiveDisplayManager activeDisplayManager,
            IFunctionService functionService,
            IParameterFilterService parameterFilterService,
            Api.Core.Signals.ISignalBus signalBus,
            Api.Core.Diagnostics.ILogger logger,
            IFunctionConstants functionConstants,
            IFunctionsFactory functionsFactory)
        {
            // Must run first, because the status and mode updates below write to controls it
            // creates.
            InitializeComponent();

            this.actionResultDisplayItems = actionResultDisplayItems;

            this.activeDisplayManager = activeDisplayManager;
            this.parameterCollection = parameterCollection;
            webFavouritesCollection = webFavourites;
            this.functionService = functionService;
            this.parameterFilterService = parameterFilterService;
            this.signalBus = signalBus;
            this.logger = logger;
            this.functionConstants = functionConstants;
            this.functionsFactory = functionsFactory;

            // Unsubscribed again in HandleQuickAccessFormFormClosing, so a closed form no longer
            // reacts to display changes.
            this.activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayManagerActiveDisplayChanged;

            stopwatchSearchDuration = new Stopwatch();

            // Starts with an empty status in the neutral grey colour.
            UpdateStatusLabel(string.Empty, false, false);

            // Default mode; SetQuickAccessActiveDisplayAndMode below may switch it to favourites
            // or actions depending on the active display.
            displayMode = DisplayMode.SearchParameters;
            
            // The manual start position lets the Load handler place the pop-up directly under this
            // form, and Owner ties it to this form.
            FormResults = new QuickAccessResultsForm
            {
                Visible = false,
                Owner = this,
                StartPosition = FormStartPosition.Manual
            };
            // These four subscriptions and the Closing one are removed again in
            // HandleFormResultsClosing.
            FormResults.ParameterClicked += HandleFormResultsParameterClicked;
            FormResults.NewActionClicked += HandleFormResultsNewActionClicked;
            FormResults.VisibleChanged += HandleFormResultsVisibleChanged;
            FormResults.UrlClicked += HandleFormResultsUrlClicked;
            FormResults.Closing += HandleFormResultsClosing;

            SetQuickAccessActiveDisplayAndMode();

            // With an empty text box only action mode shows results, so the search runs at once
            // when the mode has changed, for example to list every action immediately.
            if (displayMode != DisplayMode.SearchParameters)
            {
                PerformSearch();
            }
        }

        /// <summary>
        /// Raised when a parameter result is chosen and after a function is saved; the payload
        /// names the display, the parameter and the target session.
        /// </summary>
        public event EventHandler<QuickAccessStructs.ParameterToAdd> AddParameterToDisplay;
        public event EventHandler<QuickAccessStructs.ResultsDisplayItem> ProcessNewAction;

        /// <summary>
        /// Static, so handlers attach to the type and receive raises from any instance.
        /// </summary>
        public static event EventHandler<bool> SetActiveWebBrowserHome;
        public static event EventHandler<string> SetActiveWebBrowserUrl;

        /// <summary>
        /// Raised with true when the mode icon is clicked in parameter search mode.
        /// </summary>
        public event EventHandler<bool> ShowParameterBrowser;

        /// <summary>
        /// Paints the dark background inset by one pixel, so the form's lighter BackColor shows as
        /// a 1-pixel frame; a 480 by 161 client area gets a 478 by 159 fill at (1, 1).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var heightToDraw = ClientRectangle.Height;
            var widthToDraw = ClientRectangle.Width;
            // With a dimension of 2 or less the inset rectangle would have zero or negative size,
            // so nothing is drawn.
            if (heightToDraw <= 2 || widthToDraw <= 2)
            {
                return;
            }
            var rectToFill = new Rectangle(1, 1, widthToDraw - 2, heightToDraw - 2);
            e.Graphics.FillRectangle(brushBackground, rectToFill);
        }

        /// <summary>
        /// A trailing ";" (ignoring surrounding whitespace) commits the function, which validates
        /// and saves it; otherwise Enter applies the highlighted result.
        /// </summary>
        internal void SelectEnterKeyPath()
        {
            if (textBoxSearch.Text.Trim().EndsWith(";", StringComparison.Ordinal))
            {
                ValidateFunction(true);
            }
            else
            {
                SelectResultItem();
            }
        }

        /// <summary>
        /// What a selection does depends on displayMode; nothing happens when the results list has
        /// no selection.
        /// </summary>
        internal void SelectResultItem()
        {
            if (FormResults.SelectedResult == null)
            {
                return;
            }

            switch (displayMode)
            {
                case DisplayMode.SearchParameters:
                    // A parameter can only be added when an active display exists to receive it;
                    // otherwise the selection is ignored.
                    var activeDisplayViewModel = activeDisplayManager.GetActiveDisplay();
                    if (activeDisplayViewModel == null) return;
                    var parameterToAdd = new QuickAccessStructs.ParameterToAdd
                    {
                        DisplayId = activeDisplayViewModel.InstanceIdentifier,
                        ParameterName = FormResults.SelectedResult,
                        TargetCompositeSessionContainerId = targetDisplaySessionIdentifier
                    };
                    AddParameterToDisplay?.Invoke(this, parameterToAdd);
                    // The form stays open in this mode, and the text is selected so the next
                    // search can be typed straight over it.
                    textBoxSearch.SelectAll();
                    break;

                case DisplayMode.SearchWebFavourites:
                    // The ResultKey of a favourite is its URL, so the URL itself is passed on
                    // before the form closes.
                    SetActiveWebBrowserUrl?.Invoke(this, FormResults.SelectedResult);
                    Close();
                    textBoxSearch.SelectAll();
                    break;

                case DisplayMode.PerformAction:
                    // The action is found again by key because the results form reports only the
                    // selected key string.
                    var newAction = actionResultDisplayItems.First(p => p.ResultKey == FormResults.SelectedResult);
                    ProcessNewAction?.Invoke(this, newAction);
                    Close();
                    textBoxSearch.SelectAll();
                    break;

                case DisplayMode.CreateFunction:
                    // In function mode a selection completes the word being typed rather than
                    // leaving the form.
                    UpdateFunctionSearchText(FormResults.SelectedResult);
                    break;
            }
        }

        internal void SetFocusOnTextbox()
        {
            textBoxSearch.Focus();
        }

        /// <summary>
        /// Builds a results row for a parameter, with its search name on the left and its
        /// application group on the right. Icons follow a priority order: slow-row, then function,
        /// then virtual, then the timer icon, so a slow-row function gets the slow-row icon.
        /// </summary>
        private QuickAccessStructs.ResultsDisplayItem CreateResultItemFromParameterItem(IParameterSetSearch parameterItem)
        {
            var resultItem = new QuickAccessStructs.ResultsDisplayItem
            {
                ResultKey = parameterItem.SearchName,
                DisplayedValueLhs = parameterItem.SearchName,
                DisplayedValueLhsLength = parameterItem.SearchNameLength,
                DisplayedValueRhs = parameterItem.SearchApplicationGroup
            };

            if (parameterItem.IsSlowRow)
            {
                resultItem.ImageDataLhsBytes = Resources.ParameterPulse_16x16.ConvertPngBitmapToByteArray(logger);
            }
            else if (parameterItem.IsFunction)
            {
                resultItem.ImageDataLhsBytes = Resources.FunctionParameter_16x16.ConvertPngBitmapToByteArray(logger);
            }
            else if (parameterItem.IsVirtual)
            {
                resultItem.ImageDataLhsBytes = Resources.VirtualParameter_16x16.ConvertPngBitmapToByteArray(logger);
            }
            else
            {
                resultItem.ImageDataLhsBytes = Resources.ParameterTimer_16x16.ConvertPngBitmapToByteArray(logger);
            }
            return resultItem;
        }

        /// <summary>
        /// A durationMs of -1 leaves the time out, as action searches do; otherwise 12 matches in 3
        /// ms give "(12" + the found-in text + "3ms)".
        /// </summary>
        private static string GenerateSearchResultsString(int matchesCount, long durationMs)
        {
            return durationMs != -1 ? "(" + matchesCount + Resources.QuickAccessResultsFoundIn + durationMs + "ms)" : "(" + matchesCount + Resources.QuickAccessResultsFound + ")";
        }

        /// <summary>
        /// Any change of active display resets the mode to parameter search and reruns the search
        /// against the new display.
        /// </summary>
        private void HandleActiveDisplayManagerActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            displayMode = DisplayMode.SearchParameters;
            SetQuickAccessActiveDisplayAndMode();
            PerformSearch();
        }

        /// <summary>
        /// Reconciles displayMode with the active display and sets the labels, icon and target
        /// session to match. With no active display, or with no parameters at all, the mode falls
        /// back to actions.
        /// </summary>
        private void SetQuickAccessActiveDisplayAndMode()
        {
            if (activeDisplayManager == null) return;
            var activeDisplayViewModel = activeDisplayManager.GetActiveDisplay();
            if (activeDisplayViewModel == null || parameterCollection == null || parameterCollection.Count == 0)
            {
                displayMode = DisplayMode.PerformAction;
            }
            // The search and function modes need a display controller, because its identifier
            // becomes the target session.
            if (displayMode == DisplayMode.SearchParameters || displayMode == DisplayMode.CreateFunction || displayMode == DisplayMode.SearchWebFavourites)
            {
                if (activeDisplayViewModel?.CompositeSessionContainerController == null)
                {
                    displayMode = DisplayMode.PerformAction;
                }
                else
                {
                    labelActiveDisplay.Text = activeDisplayViewModel.Title;
                    targetDisplaySessionIdentifier = activeDisplayViewModel.CompositeSessionContainerController.InstanceIdentifier;
                    // The display type overrides the requested mode: a web browser always gets
                    // favourite search and a notepad always gets action mode.
                    if (activeDisplayViewModel.Display.DisplayType == Resources.WebBrowserTypeName)
                    {
                        displayMode = DisplayMode.SearchWebFavourites;
                        labelActiveMode.Text = Resources.QuickAccessSearchForFavourite;
                        pictureBoxSearchLhs.Image = Resources.WebBrowser_16x16;
                    }
                    else if (activeDisplayViewModel.Display.DisplayType == Resources.NotepadTypeName)
                    {
                        displayMode = DisplayMode.PerformAction;
                    }
                    else if (displayMode == DisplayMode.SearchParameters)
                    {
                        labelActiveMode.Text = Resources.QuickAccessAddNewParameter;
                        pictureBoxSearchLhs.Image = Resources.ParameterBrowser_16x16;
                    }
                    else
                    {
                        labelActiveMode.Text = Resources.QuickAccessCreateNewFunction;
                        pictureBoxSearchLhs.Image = Resources.ParameterBrowser_16x16;
                    }
                }
            }

            // Action mode has no target display, so the display label is cleared.
            if (displayMode == DisplayMode.PerformAction)
            {
                labelActiveMode.Text = Resources.QuickAccessActionMode;
                labelActiveDisplay.Text = string.Empty;
                pictureBoxSearchLhs.Image = Resources.NewAction_16x16;
            }

            // The labels auto-size to their new text, so the layout is recomputed afterwards.
            SizeUIElementsAndForm();
        }

        /// <summary>
        /// Positions are chained: the display label starts 4 pixels before the mode label's right
        /// edge and the status label follows it. With the designer width of 371 for the search
        /// border, the form becomes 407 wide and the close icon sits at left 407 - 22 - 1 = 384.
        /// </summary>
        private void SizeUIElementsAndForm()
        {
            labelActiveMode.Top = LabelTopPadding;
            labelActiveMode.Left = LabelActiveModeLeftPadding;
            labelActiveDisplay.Top = LabelTopPadding;
            labelActiveDisplay.Left = labelActiveMode.Right - LabelActiveModeLeftPadding;
            labelStatus.Top = LabelTopPadding;
            labelStatus.Left = labelActiveDisplay.Right;
            pictureBoxSearchLhs.Left = IconLeftPadding;
            pictureBoxSearchLhs.Top = labelActiveMode.Bottom + IconTopPadding;
            panelSearchBorder.Left = PanelSearchBorderLeftPadding;
            panelSearchBorder.Top = labelActiveMode.Bottom + PanelSearchBorderTopPadding;
            panelSearchBackground.Height = textBoxSearch.Height + PanelSearchBackgroundHeightPadding;
            panelSearchBorder.Height = textBoxSearch.Height + PanelSearchBorderHeightPadding;
            Width = panelSearchBorder.Width + FormWidthPadding;
            Height = panelSearchBorder.Bottom + FormHeightPadding;
            pictureBoxCloseForm.Top = 1;
            pictureBoxCloseForm.Left = Width - pictureBoxCloseForm.Width - 1;
        }

        /// <summary>
        /// Any search or function mode goes to actions, and actions go back to parameter search.
        /// SetQuickAccessActiveDisplayAndMode may still redirect the result, for example to
        /// favourites on a web browser display.
        /// </summary>
        private void ToggleDisplayMode()
        {
            if (displayMode == DisplayMode.SearchParameters || displayMode == DisplayMode.CreateFunction || displayMode == DisplayMode.SearchWebFavourites)
            {
                displayMode = DisplayMode.PerformAction;
            }
            else
            {
                displayMode = DisplayMode.SearchParameters;
            }
            SetQuickAccessActiveDisplayAndMode();
            PerformSearch();
        }

        /// <summary>
        /// The colour follows the flags, with isOk taking precedence: green for success, red for
        /// error, grey when neither is set.
        /// </summary>
        private void UpdateStatusLabel(string statusText, bool isOk, bool isError)
        {
            labelStatus.Text = statusText;
            if (isOk)
            {
                labelStatus.ForeColor = Color.LimeGreen;
            }
            else if (isError)
            {
                labelStatus.ForeColor = Color.Red;
            }
            else
            {
                labelStatus.ForeColor = Color.DarkGray;
            }
        }

        private void HandlePictureBoxCloseFormMouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void HandlePictureBoxCloseFormMouseEnter(object sender, EventArgs e)
        {
            pictureBoxCloseForm.Image = Resources.CloseFormRed_22x21;
        }

        private void HandlePictureBoxCloseFormMouseLeave(object sender, EventArgs e)
        {
            pictureBoxCloseForm.Image = Resources.CloseForm_22x21;
        }

        /// <summary>
        /// Opens the parameter browser or the web browser home page depending on the mode, and
        /// closes the form in every mode.
        /// </summary>
        private void HandlePictureBoxSearchLhsClick(object sender, EventArgs e)
        {
            if (displayMode == DisplayMode.SearchParameters)
            {
                ShowParameterBrowser?.Invoke(this, true);
            }
            if (displayMode == DisplayMode.SearchWebFavourites)
            {
                SetActiveWebBrowserHome?.Invoke(this, true);
            }
            Close();
        }

        private void HandleQuickAccessFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Pairs with the subscription made in the constructor.
            activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayManagerActiveDisplayChanged;
        }

        /// <summary>
        /// The results pop-up overlaps this form's bottom edge by one pixel, so the two read as one
        /// panel.
        /// </summary>
        private void HandleQuickAccessFormLoad(object sender, EventArgs e)
        {
            FormResults.Top = Bottom - 1;
            FormResults.Left = Left;
            textBoxSearch.Focus();
        }

        /// <summary>
        /// Keyboard routing for the search box; the arrow keys move the selection in the results
        /// form while focus stays here.
        /// </summary>
        private void HandleTextBoxSearchKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    Close();
                    e.Handled = true;
                    break;
                case Keys.Down:
                    FormResults.SelectNext(true);
                    e.Handled = true;
                    break;
                case Keys.Up:
                    FormResults.SelectNext(false);
                    e.Handled = true;
                    break;
                // The Oem1 key checks the function text without saving it.
                case Keys.Oem1:
                    ValidateFunction(false);
                    e.Handled = true;
                    break;
                default:
                    if (e.KeyCode == Keys.Enter)
                    {
                        SelectEnterKeyPath();
                        e.Handled = true;
                    }
                    else if (e.KeyCode == Keys.Q && e.Modifiers == Keys.Control)
                    {
                        ToggleDisplayMode();
                        textBoxSearch.Focus();
                        e.Handled = true;
                    }
                    else if (e.KeyCode == Keys.A && e.Modifiers == Keys.Control)
                    {
                        textBoxSearch.SelectAll();
                        e.Handled = true;
                    }
                    else if (e.KeyCode == Keys.Space || e.KeyValue == 187)
                    {
                        FormResults.Visible = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Typing "=" or a space in parameter search switches to function creation, and removing
        /// both switches back; the search then reruns in the resulting mode. Favourite and action
        /// modes are not switched here.
        /// </summary>
        private void HandleTextBoxSearchTextChanged(object sender, EventArgs e)
        {
            var containsMathOrSpace = textBoxSearch.Text.Contains('=') || textBoxSearch.Text.Contains(' ');
            if (displayMode == DisplayMode.SearchParameters && containsMathOrSpace)
            {
                displayMode = DisplayMode.CreateFunction;
                SetQuickAccessActiveDisplayAndMode();
            }
            else if (displayMode == DisplayMode.CreateFunction && !containsMathOrSpace)
            {
                displayMode = DisplayMode.SearchParameters;
                SetQuickAccessActiveDisplayAndMode();
            }
            PerformSearch();
        }

        /// <summary>
        /// Detaches this form's handlers when the results form closes.
        /// </summary>
        private void HandleFormResultsClosing(object sender, CancelEventArgs e)
        {
            FormResults.ParameterClicked -= HandleFormResultsParameterClicked;
            FormResults.NewActionClicked -= HandleFormResultsNewActionClicked;
            FormResults.VisibleChanged -= HandleFormResultsVisibleChanged;
            FormResults.UrlClicked -= HandleFormResultsUrlClicked;
            FormResults.Closing -= HandleFormResultsClosing;
        }

        /// <summary>
        /// The three click handlers ignore their argument and act on FormResults.SelectedResult
        /// through SelectResultItem.
        /// </summary>
        private void HandleFormResultsNewActionClicked(object sender, int e)
        {
            SelectResultItem();
        }

        private void HandleFormResultsParameterClicked(object sender, int e)
        {
            SelectResultItem();
        }

        private void HandleFormResultsUrlClicked(object sender, string e)
        {
            SelectResultItem();
        }
        
        /// <summary>
        /// Returns focus to the search box whenever the results pop-up is hidden, so typing can go
        /// on.
        /// </summary>
        private void HandleFormResultsVisibleChanged(object sender, EventArgs e)
        {
            if (!FormResults.Visible)
            {
                textBoxSearch.Focus();
            }
        }

        /// <summary>
        /// Replaces the last word in the search text with the chosen name, or appends the name when
        /// the text ends with a space. "x = a + rp" with "rpm" becomes "x = a + rpm", and "x = a +
        /// " becomes "x = a + rpm"; text with no word at all is left as it is.
        /// </summary>
        private void UpdateFunctionSearchText(string textToAdd)
        {
            var text = textBoxSearch.Text;
            if (text == null)
            {
                return;
            }
            var matches = regexPattern.Matches(text);
            if (matches.Count == 0)
            {
                return;
            }
            var lastMatch = string.Empty;

            foreach (var match in matches)
            {
                lastMatch = match.ToString();
            }

            if (string.IsNullOrEmpty(lastMatch))
            {
                return;
            }
            // A trailing space means no word is in progress, so nothing is cut off before
            // appending.
            if (text.EndsWith(" ", StringComparison.Ordinal))
            {
                lastMatch = string.Empty;
            }
            var existingTextWithoutLastMatch = text.Substring(0, text.Length - lastMatch.Length);
            textBoxSearch.Text = existingTextWithoutLastMatch + textToAdd;
            // Moves the caret to the end, past the inserted name.
            textBoxSearch.SelectionStart = textBoxSearch.Text.Length + 1;
        }

        /// <summary>
        /// Parses "name = expression" into a FunctionData and hands it to CreateFunction. Each
        /// failed check sets a red status, sends an error status message and stops. It does nothing
        /// outside function mode.
        /// </summary>
        private void ValidateFunction(bool saveFunction)
        {
            if (displayMode != DisplayMode.CreateFunction) return;

            UpdateStatusLabel(Resources.QuickAccessEvaluatingFunctionSyntax, false, false);
            // Lower-cased text is matched against the lower-case parameter names; the function
            // name is taken from the user's own text below, so its case is kept.
            var text = textBoxSearch.Text.ToLower();
            if (text.EndsWith(";", StringComparison.Ordinal))
            {
                text = text.TrimEnd(';');
            }

            if (!text.Contains("="))
            {
                UpdateStatusLabel(Resources.QuickAccessFunctionSyntaxInvalidMissingEquals, false, true);
                signalBus.SendStatusMessage(Resources.QuickAccessFunctionMissingEquals, StatusMessageState.Error);
                return;
            }

            // The first word is the function name, and the remaining words are candidate parameter
            // names.
            var fullMatches = regexPattern.Matches(text);
            if (fullMatches.Count == 0)
            {
                UpdateStatusLabel(Resources.QuickAccessFunctionSyntaxInvalid, false, true);
                signalBus.SendStatusMessage(Resources.QuickAccessFunctionsNotEnoughArgs, StatusMessageState.Error);
                return;
            }

            var userTextMatches = regexPattern.Matches(textBoxSearch.Text);
            if (userTextMatches.Count == 0)
            {
                UpdateStatusLabel(Resources.QuickAccessFunctionSyntaxInvalid, false, true);
                signalBus.SendStatusMessage(Resources.QuickAccessFunctionsNotEnoughArgs, StatusMessageState.Error);
                return;
            }

            // Takes the first word of the unmodified text as the name, so "Speed2" is kept from
            // "Speed2 = rpm * 2".
            var functionName = string.Empty;
            foreach (var match in userTextMatches)
            {
                var functionNameMatch = match.ToString().Trim();
                if (string.IsNullOrEmpty(functionNameMatch)) continue;
                functionName = functionNameMatch;
                break;
            }

            if (string.IsNullOrEmpty(functionName))
            {
                UpdateStatusLabel(Resources.QuickAccessFunctionSyntaxMissingName, false, true);
                signalBus.SendStatusMessage(Resources.QuickAccessFunctionsNotEnoughArgs, StatusMessageState.Error);
                return;
            }

            var functionWordsForSearchesList = new List<string>();
            foreach (var match in fullMatches)
            {
                var word = match.ToString().Trim();
                if (string.IsNullOrEmpty(word)) continue;
                functionWordsForSearchesList.Add(word);
            }

            List<IParameterSetSearch> parameterItemsCollectionToSearch = null;
            // Parameters of the target session; when there are none, no name clash is checked and
            // no words are mapped.
            parameterCollection?.TryGetValue(targetDisplaySessionIdentifier, out parameterItemsCollectionToSearch);

            var functionNameForSearch = functionWordsForSearchesList.First().Trim();
            // A function may not reuse the name of an existing parameter, compared in lower case.
            if (parameterItemsCollectionToSearch != null && parameterItemsCollectionToSearch.Exists(p => p.SearchNameLowerCase == functionNameForSearch))
            {
                UpdateStatusLabel(Resources.QuickAccessFunctionSyntaxMatchingName, false, true);
                signalBus.SendStatusMessage(Resources.QuickAccessFunctionsExistingNameClash, StatusMessageState.Error);
                return;
            }

            // Remove function name and trim leading and trailing characters (= and ; required)
            var equalsCharPosition = text.IndexOf("=", StringComparison.Ordinal);
            // "speed2 = rpm * 2" becomes "rpm * 2".
            text = text.Remove(0, equalsCharPosition + 1).Trim();

            // Convert input parameter readable names to Parameter Names
            var parameterItemsUsedInFunction = new List<string>();
            if (parameterItemsCollectionToSearch != null)
            {
                var identifiersByWord = new Dictionary<string, string>();
                // Starts at 1 to skip the function name. Each word equal to a parameter's
                // lower-case search name is mapped once to that parameter's identifier, so a
                // parameter used twice is listed once among the inputs.
                for (var wordCounter = 1; wordCounter < functionWordsForSearchesList.Count; wordCounter++)
                {
                    var thisWordIndex = wordCounter;
                    var matchedParameterItem =
                        parameterItemsCollectionToSearch
                            .FirstOrDefault(p => p.SearchNameLowerCase == functionWordsForSearchesList[thisWordIndex]);
                    if (matchedParameterItem == null
                        || matchedParameterItem.SearchNameLowerCase != functionWordsForSearchesList[wordCounter])
                    {
                        continue;
                    }
                    if (identifiersByWord.ContainsKey(functionWordsForSearchesList[wordCounter]))
                    {
                        continue;
                    }
                    identifiersByWord.Add(functionWordsForSearchesList[wordCounter], matchedParameterItem.Identifier);
                    parameterItemsUsedInFunction.Add(matchedParameterItem.Identifier);
                }
                // Whole words are replaced in a single pass, so words inside other words and
                // identifiers already inserted are left untouched.
                text = regexPattern.Replace(text, m => identifiersByWord.TryGetValue(m.Value, out var identifier) ? "$" + identifier : m.Value);
            }

            // Create function data object
            var functionData = new QuickAccessStructs.FunctionData
            {
                Name = functionName,
                InputParameterIdentifiers = parameterItemsUsedInFunction,
                FunctionText = text
            };

            // saveFunction is passed through: false only validates, true also builds and
            // publishes.
            CreateFunction(functionData, saveFunction);
        }

        /// <summary>
        /// Builds a function definition from the parsed data and validates it with the function
        /// service. When saveFunction is set, it then builds the function, adds it to the active
        /// display and sends a QuickAccessFunctionAdded signal. Each stage reports through the
        /// status label and LogAndStatusBarHelper.
        /// </summary>
        private void CreateFunction(QuickAccessStructs.FunctionData functionData, bool saveFunction)
        {
            // The function object to pass to the validation service
            var functionDefinition = functionService.CreateFunctionDefinition(functionConstants.FdlUniqueId);
            // The new function is not stored in the session, not interpolated, not gap-joined and
            // not calculated over the whole session.
            functionDefinition.CalculateOverWholeSession = false;
            functionDefinition.InterpolateBetweenSamples = false;
            functionDefinition.JoinGapsAroundNull = false;
            functionDefinition.StoreInSession = false;
            functionDefinition.Name = functionData.Name;

            functionDefinition.AddInputParameterIdentifiers(functionData.InputParameterIdentifiers);
            // The output's limits come from evaluating the expression with each input at its own
            // maximum and then at its own minimum; "%4.2f" is the output format string.
            functionDefinition.AddOutputParameterDefinition(functionsFactory.CreateFunctionOutputParameterDefinition(functionData.Name, functionConstants.FunctionsApplication, string.Empty, 0, null, null, 0, null, null, "%4.2f",
                GetMaximumForInputIdentifiers(functionData.InputParameterIdentifiers, functionData.FunctionText),
                GetMinimumForInputIdentifiers(functionData.InputParameterIdentifiers, functionData.FunctionText), 0, true, "", null, null));

            if (functionDefinition.ImplementationDefinition is IFdlFunctionImplementationDefinition implementationDefinition)
            {
                // The expression is wrapped in a return statement, so "$id * 2" becomes "return
                // ($id * 2);".
                implementationDefinition.FunctionCode = "return (" + functionData.FunctionText + ");";
            }
            else
            {
                // Something went wrong with the implementation definition
                UpdateStatusLabel(Resources.QuickAccessFunctionValidationFailed, false, true);
                var message = Resources.QuickAccessFunctionDefinitionFailed;
                var logMessage = "Quick Access: Error implementing new function (" + functionData.Name + " = " + functionData.FunctionText + ")";
                LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, message, logMessage, true);
                return;
            }

            // Definition errors are reported ahead of build errors, and only the first error of
            // either kind is shown.
            var validationResult = functionService.Validate(functionDefinition);
            if (validationResult.Errors.Count > 0)
            {
                UpdateStatusLabel(Resources.QuickAccessFunctionValidationFailed, false, true);
                var message = Resources.QuickAccessFunctionValidationFailedWithPadding + validationResult.Errors.First().ErrorText;
                var logMessage = "Quick Access: Error validating new function (" + functionData.Name + " = " + implementationDefinition.FunctionCode + "), error was " + validationResult.Errors.First().ErrorText;
                LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, message, logMessage, true);
            }
            else if (validationResult.BuildResults.Errors.Count > 0)
            {
                UpdateStatusLabel(Resources.QuickAccessFunctionBuildFailed, false, true);
                var message = Resources.QuickAccessFunctionValidationFailedWithPadding + validationResult.BuildResults.Errors.First().ErrorText;
                var logMessage = "Quick Access: Error validating new function (" + functionData.Name + " = " + implementationDefinition.FunctionCode + "), error was " + validationResult.BuildResults.Errors.First().ErrorText;
                LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, message, logMessage, true);
            }
            else
            {
                // The green validated status appears even when only validating; saving may then
                // replace it.
                UpdateStatusLabel(Resources.QuickAccessFunctionSyntaxValidated, true, false);
                if (saveFunction)
                {
                    var buildResults = functionService.BuildFunction(functionDefinition);
                    if (buildResults.Errors.Count > 0)
                    {
                        UpdateStatusLabel(Resources.QuickAccessFunctionBuildFailed, false, true);
                        var message = Resources.QuickAccessFunctionsBuildFailedWithPadding + buildResults.Errors.First().ErrorText;
                        var logMessage = "Quick Access: Error saving new function (" + functionData.Name + " = " + implementationDefinition.FunctionCode + "), error was " + buildResults.Errors.First().ErrorText;
                        LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, message, logMessage, true);
                    }
                    else
                    {
                        UpdateStatusLabel(Resources.QuickAccessFunctionCreated, true, false);
                        var message = Resources.QuickAccessFunctionsNewFunctionCreatedWithPadding + functionData.Name;
                        var logMessage = "Quick Access: Saved new function (" + functionData.Name + " = " + implementationDefinition.FunctionCode + ")";
                        LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, message, logMessage, false);
                        // Without an active display this returns before both the add event and the
                        // signal below.
                        var activeDisplayViewModel = activeDisplayManager.GetActiveDisplay();
                        if (activeDisplayViewModel == null) return;
                        var parameterToAdd = new QuickAccessStructs.ParameterToAdd
                        {
                            DisplayId = activeDisplayViewModel.InstanceIdentifier,
                            ParameterName = functionData.Name,
                            TargetCompositeSessionContainerId = targetDisplaySessionIdentifier
                        };
                        AddParameterToDisplay?.Invoke(this, parameterToAdd);

                        signalBus.Send(new Api.Signals.QuickAccessFunctionAdded(functionDefinition));
                    }
                }
            }
        }

        private string GetMaximumForInputIdentifiers(IEnumerable<string> parameters, string functionCode)
        {
            return CalculateParameterValue(parameters, functionCode, true);
        }

        private string GetMinimumForInputIdentifiers(IEnumerable<string> parameters, string functionCode)
        {
            return CalculateParameterValue(parameters, functionCode, false);
        }

        /// <summary>
        /// Estimates an output bound. Each input's Maximum (or Minimum) replaces its "$identifier",
        /// each "#constant" is replaced by its defined value, and the result is evaluated with
        /// DataTable.Compute. An unresolved input or constant, or an expression that fails to
        /// evaluate, gives "1" for a maximum and "0" for a minimum.
        /// </summary>
        private string CalculateParameterValue(IEnumerable<string> parameters, string functionCode, bool isMaximum)
        {
            if (!parameterCollection.TryGetValue(targetDisplaySessionIdentifier, out var parameterCollectionToSearch))
            {
                return isMaximum ? "1" : "0";
            }
            foreach (var parameter in parameters.Select(parameter => parameterCollectionToSearch.FirstOrDefault(p => p.Identifier == parameter)))
            {
                if (parameter == null)
                {
                    return isMaximum ? "1" : "0";
                }
                // The first entry of the parameter's Parameters supplies the bounds, and a missing
                // bound counts as 0.
                var paramData = parameter.Parameters.First();
                var paramToReplace = isMaximum ? paramData?.Maximum : paramData?.Minimum;
                var paramValue = paramToReplace ?? 0;
                // "$a * 2 + $b" with maxima 10 and 5.5 becomes "10 * 2 + 5.5", written in
                // invariant culture so the decimal point is always ".".
                functionCode = functionCode.Replace("$" + parameter.Identifier, paramValue.ToString(CultureInfo.InvariantCulture));
            }

            // The loop ends only when every "#" is replaced; an unknown constant exits with the
            // fallback.
            while (functionCode.Contains("#"))
            {
                var constantName = ExtractFirstConstantFromFunctionCode(functionCode);
                // Constant names compare ignoring case, because the function text was lower-cased.
                var constant = functionService.ConstantDefinitions.FirstOrDefault(c => string.Equals(c.Name, constantName, StringComparison.CurrentCultureIgnoreCase));
                if (constant == null)
                {
                    return isMaximum ? "1" : "0";
                }
                functionCode = functionCode.Replace("#" + constantName, constant.Value);
            }

            try
            {
                var dataTable = new DataTable();
                var result = dataTable.Compute(functionCode, string.Empty);
                // Double results are rounded up, so 25.5 becomes "26"; other result types are
                // returned through ToString.
                if (result is double)
                {
                    result = Math.Ceiling((double)result);
                }

                return result.ToString();
            }
            catch (Exception ex)
            {
                logger.Error("Error computing parameter max/min values.", ex);
            }
            return isMaximum ? "1" : "0";
        }

        /// <summary>
        /// Returns the ASCII letters and digits that directly follow the first "#", for example
        /// "pi" from "2 * #pi + 1"; the result is empty when another character follows the "#".
        /// </summary>
        private string ExtractFirstConstantFromFunctionCode(string functionCode)
        {
            var constantName = string.Empty;
            var posOfConstantStart = functionCode.IndexOf("#", StringComparison.Ordinal) + 1;
            for (var looper = posOfConstantStart; looper < functionCode.Length; looper++)
            {
                if (!Regex.Match((functionCode[looper]).ToString(), "[0-9a-zA-Z]").Success)
                {
                    break;
                }
                constantName += functionCode[looper];
            }
            return constantName;
        }

        /// <summary>
        /// Results are shown when there is text, or in action mode, which lists actions even for
        /// empty text; otherwise the pop-up and the status are hidden.
        /// </summary>
        private void PerformSearch()
        {
            if (textBoxSearch.TextLength > 0 || displayMode == DisplayMode.PerformAction)
            {
                FormResults.Visible = true;
                labelStatus.Visible = true;
                textBoxSearch.Focus();

                switch (displayMode)
                {
                    case DisplayMode.SearchParameters:
                        SearchForParameterMatches(textBoxSearch.Text);
                        break;

                    // Function mode searches parameters too, narrowed to the last word inside
                    // SearchForParameterMatches.
                    case DisplayMode.CreateFunction:
                        SearchForParameterMatches(textBoxSearch.Text);
                        break;

                    case DisplayMode.SearchWebFavourites:
                        SearchForWebFavouritesMatches(textBoxSearch.Text);
                        break;

                    case DisplayMode.PerformAction:
                        SearchForAvailableActionMatches(textBoxSearch.Text);
                        break;
                }
            }
            else
            {
                FormResults.Visible = false;
                labelStatus.Visible = false;
            }
        }

        /// <summary>
        /// Fills the results form with parameter matches for the target session. A trailing ";" or
        /// missing parameters clear the results with a count of 0, and missing parameters also set
        /// a no-parameters status.
        /// </summary>
        private void SearchForParameterMatches(string searchString)
        {
            if (string.IsNullOrEmpty(searchString))
            {
                return;
            }
            if (searchString.EndsWith(";", StringComparison.Ordinal))
            {
                FormResults.UpdateResults(null, 0, displayMode);
                return;
            }
            if (parameterCollection == null)
            {
                UpdateStatusLabel(Resources.QuickAccessNoParametersAvailable, false, false);
                FormResults.UpdateResults(null, 0, displayMode);
                return;
            }
            if (!parameterCollection.TryGetValue(targetDisplaySessionIdentifier, out var parameterItemsCollectionToSearch))
            {
                UpdateStatusLabel(Resources.QuickAccessNoParametersAvailable, false, false);
                FormResults.UpdateResults(null, 0, displayMode);
                return;
            }

            if (parameterItemsCollectionToSearch == null)
            {
                UpdateStatusLabel(Resources.QuickAccessNoParametersAvailable, false, false);
                FormResults.UpdateResults(null, 0, displayMode);
                return;
            }

            stopwatchSearchDuration.Restart();

            // In function mode only the last word typed is searched, so "x = rpm * sp" searches
            // for "sp".
            if (displayMode == DisplayMode.CreateFunction)
            {
                var matches = regexPattern.Matches(searchString);
                if (matches.Count > 0)
                {
                    foreach (var match in matches)
                    {
                        searchString = match.ToString();
                    }
                }
            }
            // Filtering, ordering and applying MaxNumberOfItemsToShow are left to the filter
            // service.
            var finalResultsList = parameterFilterService.Search(searchString, parameterItemsCollectionToSearch, MaxNumberOfItemsToShow);

            var displayResultsList = new List<QuickAccessStructs.ResultsDisplayItem>();
            foreach (var parameterItem in finalResultsList)
            {
                displayResultsList.Add(CreateResultItemFromParameterItem(parameterItem));
            }
            // The timing covers the filter call and the building of the rows.
            stopwatchSearchDuration.Stop();

            var searchResultsString = GenerateSearchResultsString(finalResultsList.Count, stopwatchSearchDuration.ElapsedMilliseconds);
            UpdateStatusLabel(searchResultsString, false, false);

            FormResults.UpdateResults(displayResultsList, finalResultsList.Count, displayMode);
        }

        /// <summary>
        /// Matches by substring on the favourite's name or URL, ignoring case, and orders results
        /// by truncated name length so shorter names come first. A missing favourites list sets a
        /// red status and leaves the results unchanged.
        /// </summary>
        private void SearchForWebFavouritesMatches(string searchString)
        {
            if (string.IsNullOrEmpty(searchString))
            {
                return;
            }
            if (webFavouritesCollection == null)
            {
                UpdateStatusLabel(Resources.QuickAccessNoWebFavouritesAvailable, false, true);
                return;
            }
            stopwatchSearchDuration.Restart();

            // The search text, names and URLs are all lower-cased so matching ignores case.
            searchString = searchString.ToLower();
            var matchesCount = 0;
            var resultsList = new List<QuickAccessStructs.ResultsDisplayItem>();

            foreach (var item in webFavouritesCollection)
            {
                if (item.Name.ToLower().Contains(searchString) || item.Url.ToLower().Contains(searchString))
                {
                    var resultItem = new QuickAccessStructs.ResultsDisplayItem
                    {
                        ResultKey = item.Url,
                        DisplayedValueLhs = item.NameTruncated,
                        DisplayedValueLhsLength = item.NameTruncatedLength,
                        DisplayedValueRhs = item.UrlTruncated
                    };
                    resultsList.Add(resultItem);
                    matchesCount++;
                }
            }

            var finalResultsList = from p in resultsList orderby p.DisplayedValueLhsLength select p;
            stopwatchSearchDuration.Stop();

            var searchResultsString = GenerateSearchResultsString(matchesCount, stopwatchSearchDuration.ElapsedMilliseconds);
            UpdateStatusLabel(searchResultsString, false, false);

            FormResults.UpdateResults(finalResultsList, matchesCount, displayMode);
        }

        /// <summary>
        /// Empty text matches every action; otherwise an action matches when its left or right text
        /// contains the search text, ignoring case. No timing is shown.
        /// </summary>
        private void SearchForAvailableActionMatches(string searchString)
        {
            bool emptySearch = string.IsNullOrEmpty(searchString);
            if (!emptySearch)
            {
                searchString = searchString.ToLower();
            }
            var matchesCount = 0;
            var resultsList = new List<QuickAccessStructs.ResultsDisplayItem>();
            foreach (var item in actionResultDisplayItems)
            {
                if (emptySearch || item.DisplayedValueLhs.ToLower().Contains(searchString) || item.DisplayedValueRhs.ToLower().Contains(searchString))
                {
                    resultsList.Add(item);
                    matchesCount++;
                }
            }

            var searchResultsString = GenerateSearchResultsString(matchesCount, -1);
            UpdateStatusLabel(searchResultsString, false, false);
            FormResults.Visible = true; // Force refresh
            FormResults.UpdateResults(resultsList, matchesCount, displayMode);
        }

        /// <summary>
        /// The form's four behaviours; SetQuickAccessActiveDisplayAndMode may overrule a requested
        /// value based on the active display.
        /// </summary>
        internal enum DisplayMode
        {
            SearchParameters,
            CreateFunction,
            SearchWebFavourites,
            PerformAction
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            panelSearchBorder = new Panel();
            panelSearchBackground = new Panel();
            textBoxSearch = new TextBox();
            labelActiveMode = new Label();
            labelActiveDisplay = new Label();
            labelStatus = new Label();
            pictureBoxSearchLhs = new PictureBox();
            pictureBoxCloseForm = new PictureBox();
            panelSearchBorder.SuspendLayout();
            panelSearchBackground.SuspendLayout();
            ((ISupportInitialize)pictureBoxSearchLhs).BeginInit();
            ((ISupportInitialize)pictureBoxCloseForm).BeginInit();
            SuspendLayout();
            // 
            // panelSearchBorder
            // 
            panelSearchBorder.BackColor = Color.FromArgb(67, 67, 60);
            panelSearchBorder.Controls.Add(panelSearchBackground);
            panelSearchBorder.Location = new Point(70, 36);
            panelSearchBorder.Name = "panelSearchBorder";
            panelSearchBorder.Padding = new Padding(1);
            panelSearchBorder.Size = new Size(371, 22);
            panelSearchBorder.TabIndex = 3;
            // 
            // panelSearchBackground
            // 
            panelSearchBackground.BackColor = Color.FromArgb(51, 51, 55);
            panelSearchBackground.Controls.Add(textBoxSearch);
            panelSearchBackground.Dock = DockStyle.Fill;
            panelSearchBackground.Location = new Point(1, 1);
            panelSearchBackground.Name = "panelSearchBackground";
            panelSearchBackground.Padding = new Padding(5, 3, 5, 0);
            panelSearchBackground.Size = new Size(369, 20);
            panelSearchBackground.TabIndex = 0;
            // 
            // textBoxSearch
            // 
            textBoxSearch.AutoCompleteMode = AutoCompleteMode.Suggest;
            textBoxSearch.BackColor = Color.FromArgb(51, 51, 55);
            textBoxSearch.BorderStyle = BorderStyle.None;
            textBoxSearch.Dock = DockStyle.Fill;
            textBoxSearch.ForeColor = Color.FromArgb(224, 224, 224);
            textBoxSearch.Location = new Point(5, 3);
            textBoxSearch.Name = "textBoxSearch";
            textBoxSearch.Size = new Size(359, 13);
            textBoxSearch.TabIndex = 2;
            textBoxSearch.TextChanged += HandleTextBoxSearchTextChanged;
            textBoxSearch.KeyDown += HandleTextBoxSearchKeyDown;
            // 
            // labelActiveMode
            // 
            labelActiveMode.AutoSize = true;
            labelActiveMode.BackColor = Color.FromArgb(45, 45, 48);
            labelActiveMode.ForeColor = Color.Silver;
            labelActiveMode.Location = new Point(71, 88);
            labelActiveMode.Name = "labelActiveMode";
            labelActiveMode.Size = new Size(86, 13);
            labelActiveMode.TabIndex = 4;
            labelActiveMode.Text = "labelActiveMode";
            // 
            // labelActiveDisplay
            // 
            labelActiveDisplay.AutoSize = true;
            labelActiveDisplay.BackColor = Color.FromArgb(45, 45, 48);
            labelActiveDisplay.ForeColor = Color.DodgerBlue;
            labelActiveDisplay.Location = new Point(71, 115);
            labelActiveDisplay.Name = "labelActiveDisplay";
            labelActiveDisplay.Size = new Size(93, 13);
            labelActiveDisplay.TabIndex = 5;
            labelActiveDisplay.Text = "labelActiveDisplay";
            // 
            // labelStatus
            // 
            labelStatus.AutoSize = true;
            labelStatus.BackColor = Color.FromArgb(45, 45, 48);
            labelStatus.ForeColor = Color.DarkGray;
            labelStatus.Location = new Point(223, 74);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new Size(59, 13);
            labelStatus.TabIndex = 7;
            labelStatus.Text = "labelStatus";
            // 
            // pictureBoxSearchLhs
            // 
            pictureBoxSearchLhs.BackColor = Color.FromArgb(45, 45, 48);
            pictureBoxSearchLhs.Image = Resources.ParameterBrowser_16x16;
            pictureBoxSearchLhs.Location = new Point(13, 24);
            pictureBoxSearchLhs.Name = "pictureBoxSearchLhs";
            pictureBoxSearchLhs.Size = new Size(16, 16);
            pictureBoxSearchLhs.TabIndex = 6;
            pictureBoxSearchLhs.TabStop = false;
            pictureBoxSearchLhs.Click += HandlePictureBoxSearchLhsClick;
            // 
            // pictureBoxCloseForm
            // 
            pictureBoxCloseForm.Image = Resources.CloseForm_22x21;
            pictureBoxCloseForm.Location = new Point(413, 88);
            pictureBoxCloseForm.Name = "pictureBoxCloseForm";
            pictureBoxCloseForm.Size = new Size(22, 21);
            pictureBoxCloseForm.TabIndex = 8;
            pictureBoxCloseForm.TabStop = false;
            pictureBoxCloseForm.MouseClick += HandlePictureBoxCloseFormMouseClick;
            pictureBoxCloseForm.MouseEnter += HandlePictureBoxCloseFormMouseEnter;
            pictureBoxCloseForm.MouseLeave += HandlePictureBoxCloseFormMouseLeave;
            // 
            // QuickAccessForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(64, 64, 64);
            ClientSize = new Size(480, 161);
            Controls.Add(pictureBoxCloseForm);
            Controls.Add(labelStatus);
            Controls.Add(pictureBoxSearchLhs);
            Controls.Add(labelActiveDisplay);
            Controls.Add(labelActiveMode);
            Controls.Add(panelSearchBorder);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Name = "QuickAccessForm";
            Padding = new Padding(1);
            ShowInTaskbar = false;
            Text = "QuickAddForm";
            FormClosing += HandleQuickAccessFormFormClosing;
            Load += HandleQuickAccessFormLoad;
            panelSearchBorder.ResumeLayout(false);
            panelSearchBackground.ResumeLayout(false);
            panelSearchBackground.PerformLayout();
            ((ISupportInitialize)pictureBoxSearchLhs).EndInit();
            ((ISupportInitialize)pictureBoxCloseForm).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
