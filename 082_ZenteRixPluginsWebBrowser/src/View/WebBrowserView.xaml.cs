/*
 * Hosts a WPF WebBrowser control with a URL text box and image buttons, driven by a
 * WebBrowserViewModel that arrives through DataContext. When the data context is set, the view
 * links itself to the view model and opens the last visited or default URL. Every navigation
 * started by this code goes through NavigateToPage, which checks the address before loading it.
 * After each completed navigation the URL box, the view model's LastVisitedUrl and the back and
 * forward images are refreshed. The view can also save a PNG snapshot of the browser area copied
 * from the screen.
 */
namespace ZenteRix.Plugins.WebBrowser.View
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Plugins.Controls.Helpers;
    using ZenteRix.Plugins.QuickAccess.Control;
    using ZenteRix.Plugins.WebBrowser.Extensions;
    using ZenteRix.Plugins.WebBrowser.Helpers;
    using ZenteRix.Plugins.WebBrowser.Interfaces;
    using ZenteRix.Plugins.WebBrowser.Properties;
    using ZenteRix.Plugins.WebBrowser.ViewModel;

    /// <summary>
    /// Interaction logic for WebBrowserView.xaml.
    /// </summary>
    internal partial class WebBrowserView : IWebBrowserView
    {
        /// <summary>
        /// Icons loaded once in InitialiseImages and swapped into the button images; the Blue
        /// variants are used while the mouse hovers and the Unavailable ones when back or forward
        /// cannot be used.
        /// </summary>
        private BitmapSource bitmapSourceBack;
        private BitmapSource bitmapSourceBackBlue;
        private BitmapSource bitmapSourceBackUnavailable;
        private BitmapSource bitmapSourceGearUnavailable;
        private BitmapSource bitmapSourceHome;
        private BitmapSource bitmapSourceHomeBlue;
        private BitmapSource bitmapSourceRefresh;
        private BitmapSource bitmapSourceStar;
        /// <summary>
        /// Set only when DataContext changes to a WebBrowserViewModel and null before that, so
        /// handlers that need it check it first.
        /// </summary>
        private WebBrowserViewModel viewModel;

        public WebBrowserView()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because it sets Source on image elements that the
            // XAML creates.
            this.InitialiseImages();

            this.DataContextChanged += this.HandleWebBrowserViewDataContextChanged;
            this.SizeChanged += this.HandleWebBrowserViewSizeChanged;

            // QuickAccessForm events are static, so every open browser view receives them, and the
            // handlers filter to the selected display.
            QuickAccessForm.SetActiveWebBrowserUrl += this.HandleQuickAccessFormSetActiveWebBrowserUrl;
            QuickAccessForm.SetActiveWebBrowserHome += this.HandleQuickAccessFormSetActiveWebBrowserHome;
            this.Loaded += this.HandleWebBrowserViewLoaded;
            this.Unloaded += this.HandleWebBrowserViewUnloaded;

            BrowserEmulation.SetBrowserEmulationVersion();

            this.WebBrowser.Navigated += this.HandleWebBrowserNavigated;
        }

        public string Title { get; set; }

        /// <summary>
        /// Asks SnapshotFileHelper for a .png path in a Snapshots folder; a null result ends the
        /// call with no message. Any failure while copying or saving is reported on the status bar
        /// and in the log, with the file name and the exception.
        /// </summary>
        public void CaptureDisplayToImage(ILogger logger, ISignalBus signalBus, string displayTitle)
        {
            string fileName = SnapshotFileHelper.GenerateFileName(logger, signalBus, Properties.Resources.TextDisplayType, displayTitle, "\\Northwind Telemetry\\ATLAS 10\\Snapshots", ".png", SnapshotFileHelper.FileGenerationType.Manual, true);

            if (fileName == null)
            {
                return;
            }

            try
            {
                // Bounds are in device-independent units while CopyFromScreen works in screen
                // pixels, so both corners are converted to screen pixels first.
                Rect walkerBounds = VisualTreeHelper.GetDescendantBounds(this.WebBrowser);

                System.Windows.Point locationFromScreen = this.WebBrowser.PointToScreen(walkerBounds.TopLeft);

                System.Drawing.Point screenLocation = new System.Drawing.Point((int)locationFromScreen.X, (int)locationFromScreen.Y);

                System.Windows.Point bottomRightFromScreen = this.WebBrowser.PointToScreen(walkerBounds.BottomRight);

                // Example: bounds of 400 by 300 units at 150% scaling, with the top left at screen
                // point (100, 200), give a bottom right of (700, 650) and a capture of 600 by 450
                // pixels; the int casts drop any fractional pixel.
                System.Drawing.Size pixelSize = new System.Drawing.Size((int)(bottomRightFromScreen.X - locationFromScreen.X), (int)(bottomRightFromScreen.Y - locationFromScreen.Y));

                using (Bitmap bitmap = new Bitmap(pixelSize.Width, pixelSize.Height))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        // CopyFromScreen copies whatever is visible at that screen rectangle, so a
                        // window covering the browser appears in the image.
                        g.CopyFromScreen(screenLocation.X, screenLocation.Y, 0, 0, pixelSize);
                        bitmap.Save(fileName, ImageFormat.Png);
                    }
                }

                string logText = Properties.Resources.TextCreatedNewSnapshotImageWithPadding + fileName;
                LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, logText, logText, false);
            }
            catch (Exception ex)
            {
                signalBus.SendStatusMessage(Properties.Resources.TextErrorGeneratingSnapshotImageWithPadding + fileName + Properties.Resources.TextSeeLogFileForMoreDetails, Api.Status.StatusMessageState.Error);
                logger.Error(Properties.Resources.TextErrorGeneratingSnapshotImageWithPadding + fileName + Properties.Resources.TextExceptionWithPadding + ex);
            }
        }

        private void HandleWebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            // force Source URL to the textbox because WebBrowser navigation events will not happen for URL navigated to from clicking within a site.
            this.TextboxUrl.Text = e.Uri.ToString();

            // A navigation can finish before a view model is attached; then only the text box and
            // the buttons are updated.
            if (this.viewModel != null)
            {
                if (this.viewModel.SuppressScriptErrors)
                {
                    SetSilentMode.SetBrowserSilentMode(this.WebBrowser, true);
                }

                // add current URL to the view model's last visited URL (will only be used on Atlas load if Open Last Visited URL on Startup is on).
                this.viewModel.LastVisitedUrl = this.TextboxUrl.Text;
            }

            this.UpdateBackAndForwardButtons();
        }

        private void InitialiseImages()
        {
            // constructors
            this.bitmapSourceHome = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/house.png"));
            this.bitmapSourceHomeBlue = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/houseBlue.png"));
            this.bitmapSourceGearUnavailable = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/gear.png"));
            this.bitmapSourceStar = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/star.png"));
            this.bitmapSourceBack = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/back.png"));
            this.bitmapSourceBackBlue = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/backBlue.png"));
            this.bitmapSourceBackUnavailable = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/backUnavailable.png"));
            this.bitmapSourceRefresh = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/refresh.png"));

            // buttons loading
            this.ImageGear.Source = this.bitmapSourceGearUnavailable;
            this.ImageStar.Source = this.bitmapSourceStar;
            this.ImageHome.Source = this.bitmapSourceHome;
            this.ImageBack.Source = this.bitmapSourceBackUnavailable;
            // Back and forward start in the unavailable look until the first Navigated event runs
            // UpdateBackAndForwardButtons.
            this.ImageForward.Source = this.bitmapSourceBackUnavailable;
            this.ImageRefresh.Source = this.bitmapSourceRefresh;

            // event handlers
            this.ImageHome.MouseEnter += (s, e) =>
            {
                this.ImageHome.Source = this.bitmapSourceHomeBlue;
            };

            this.ImageHome.MouseLeave += (s, e) =>
            {
                this.ImageHome.Source = this.bitmapSourceHome;
            };

            // buttons event handlers will be accessed and confirmed in update buttons once local Source URL has been confirmed
        }

        private void NavigateToPage(string url)
        {
            string originalUrl = url;

            #region Check if URL is well formed

            bool wellFormedUrl = Uri.IsWellFormedUriString(url, UriKind.Absolute);

            if (!wellFormedUrl)
            {
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    url = "http://" + url;
                }

                wellFormedUrl = Uri.IsWellFormedUriString(url, UriKind.Absolute);
            }

            #endregion

            #region Check to see if Url is valid

            bool pageLocationValid = false;

            if (wellFormedUrl)
            {
                // The call returns a bool, so the caller, here a UI event handler, waits for the
                // remote check to answer.
                if (RequestHelper.DoesRemoteLocationExist(url))
                {
                    pageLocationValid = true;
                }
            }

            #endregion

            #region Check if local file exists

            if (!pageLocationValid)
            {
                if (originalUrl.StartsWith("file:///", StringComparison.Ordinal))
                {
                    originalUrl = originalUrl.ReplaceFirst("file:///", string.Empty);
                }

                if (System.IO.File.Exists(originalUrl))
                {
                    url = new Uri(originalUrl, UriKind.Absolute).ToString();

                    pageLocationValid = true;
                }
            }

            #endregion

            #region Navigate to URL if valid

            if (pageLocationValid)
            {
                if (this.viewModel != null)
                {
                    this.viewModel.LastVisitedUrl = url;
                }

                this.WebBrowser.Navigate(url);

                if (this.TextboxUrl.Text != url)
                {
                    this.TextboxUrl.Text = url;
                    BindingExpression bexp = this.TextboxUrl.GetBindingExpression(TextBox.TextProperty);
                    bexp?.UpdateSource();
                }
            }
            else
            {
                // The logger and signal bus come from the view model, so without one an unusable
                // URL is neither logged nor shown.
                if (this.viewModel != null)
                {
                    string logText = Properties.Resources.MessageUrlNotCorrectlyFormed + url + Properties.Resources.MessageSeeLogFileForMoreDetails;
                    string statusText = Properties.Resources.MessageUrlNotCorrectlyFormed + url;
                    LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(this.viewModel.ViewModelLogger, this.viewModel.ViewModelSignalBus, logText, statusText, true);
                }
            }

            #endregion
        }

        /// <summary>
        /// Chooses each arrow's icon from CanGoForward and CanGoBack and attaches hover handlers
        /// that switch between the blue and plain icons, or keep the unavailable one.
        /// </summary>
        private void UpdateBackAndForwardButtons()
        {
            if (this.WebBrowser.CanGoForward)
            {
                this.ImageForward.Source = this.bitmapSourceBack;

                this.ImageForward.MouseEnter += (s, e) =>
                {
                    this.ImageForward.Source = this.bitmapSourceBackBlue;
                };

                this.ImageForward.MouseLeave += (s, e) =>
                {
                    this.ImageForward.Source = this.bitmapSourceBack;
                };
            }
            else
            {
                this.ImageForward.Source = this.bitmapSourceBackUnavailable;

                this.ImageForward.MouseEnter += (s, e) =>
                {
                    this.ImageForward.Source = this.bitmapSourceBackUnavailable;
                };

                this.ImageForward.MouseLeave += (s, e) =>
                {
                    this.ImageForward.Source = this.bitmapSourceBackUnavailable;
                };
            }

            if (this.WebBrowser.CanGoBack)
            {
                this.ImageBack.Source = this.bitmapSourceBack;

                this.ImageBack.MouseEnter += (s, e) =>
                {
                    this.ImageBack.Source = this.bitmapSourceBackBlue;
                };

                this.ImageBack.MouseLeave += (s, e) =>
                {
                    this.ImageBack.Source = this.bitmapSourceBack;
                };
            }
            else
            {
                this.ImageBack.Source = this.bitmapSourceBackUnavailable;

                this.ImageBack.MouseEnter += (s, e) =>
                {
                    this.ImageBack.Source = this.bitmapSourceBackUnavailable;
                };

                this.ImageBack.MouseLeave += (s, e) =>
                {
                    this.ImageBack.Source = this.bitmapSourceBackUnavailable;
                };
            }
        }

        #region Event Handlers

        /// <summary>
        /// Removing before adding leaves exactly one subscription to each event, whether the
        /// constructor already added it or Unloaded removed it.
        /// </summary>
        private void HandleWebBrowserViewLoaded(object sender, RoutedEventArgs e)
        {
            QuickAccessForm.SetActiveWebBrowserUrl -= this.HandleQuickAccessFormSetActiveWebBrowserUrl;
            QuickAccessForm.SetActiveWebBrowserHome -= this.HandleQuickAccessFormSetActiveWebBrowserHome;
            QuickAccessForm.SetActiveWebBrowserUrl += this.HandleQuickAccessFormSetActiveWebBrowserUrl;
            QuickAccessForm.SetActiveWebBrowserHome += this.HandleQuickAccessFormSetActiveWebBrowserHome;
        }

        /// <summary>
        /// Dropping both subscriptions stops a view outside the visual tree from reacting to Quick
        /// Access until it loads again.
        /// </summary>
        private void HandleWebBrowserViewUnloaded(object sender, RoutedEventArgs e)
        {
            QuickAccessForm.SetActiveWebBrowserUrl -= this.HandleQuickAccessFormSetActiveWebBrowserUrl;
            QuickAccessForm.SetActiveWebBrowserHome -= this.HandleQuickAccessFormSetActiveWebBrowserHome;
        }

        private void HandleQuickAccessFormSetActiveWebBrowserHome(object sender, bool e)
        {
            // Every view receives these static events, so only the view whose display is selected
            // navigates; the others return at once.
            if (this.viewModel == null || !this.viewModel.Display.IsSelected)
            {
                return;
            }

            this.NavigateToPage(this.viewModel.DefaultUrl);
        }

        private void HandleQuickAccessFormSetActiveWebBrowserUrl(object sender, string e)
        {
            if (this.viewModel == null || !this.viewModel.Display.IsSelected)
            {
                return;
            }

            this.NavigateToPage(e);
        }

        private void HandleImageGearOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the click handled stops it from going further up the element tree; the menu
            // is rebuilt through the view model on every click before it opens anchored to the
            // gear image.
            e.Handled = true;

            if (this.viewModel == null)
            {
                return;
            }

            this.viewModel.InitialiseContextMenu();

            ContextMenu menu = this.ImageGear.ContextMenu;
            menu.PlacementTarget = this.ImageGear;
            menu.IsOpen = true;
        }

        private void HandleTextboxUrlKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Navigating first means the binding source then receives the text as
                // NavigateToPage left it, possibly with a prefix added.
                this.NavigateToPage(this.TextboxUrl.Text);

                // update binding source to new URL, URL will then be saved for relaunch
                BindingExpression bexp = this.TextboxUrl.GetBindingExpression(TextBox.TextProperty);
                bexp?.UpdateSource();
            }

            // shortcut to open Quick Access
            if (e.Key == Key.Space && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && this.viewModel != null)
            {
                this.viewModel.ShowQuickAccess();
            }
        }

        /// <summary>
        /// Any value other than a WebBrowserViewModel, including null, is ignored and leaves the
        /// previous view model in place.
        /// </summary>
        private void HandleWebBrowserViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is WebBrowserViewModel newViewModel)
            {
                this.viewModel = newViewModel;
                this.viewModel.View = this;

                if (this.viewModel.OpenLastVisitedUrlOnStartup && !string.IsNullOrEmpty(this.viewModel.LastVisitedUrl))
                {
                    this.NavigateToPage(this.viewModel.LastVisitedUrl);
                }
                else
                {
                    this.NavigateToPage(this.viewModel.DefaultUrl);
                }
            }
        }

        private void HandleWebBrowserViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: when the view widens from 800 to 1000 while the browser is still 800 wide,
            // the browser gets an explicit width of 1000 and is left-aligned; a later size change
            // with both widths equal switches it back to Stretch.
            if (this.WebBrowser.ActualWidth != this.ActualWidth)
            {
                this.WebBrowser.Width = this.ActualWidth;
                this.WebBrowser.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                this.WebBrowser.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
        }

        #endregion
    }
}
