/*
 * Backs a notepad-style text display. The text and its formatting settings are stored as named
 * values through the base class's GetPropertyValue and SetPropertyValue, and each getter falls
 * back to a default when nothing is stored. The constructor sets up a per-instance key handling
 * service whose preview handler decides which key presses get marked as suppressed. It also builds
 * a lock-guarded context menu collection and creates the commands that open that menu and write
 * the current text to a snapshot file. Opening the menu rebuilds its items first, then raises the
 * visibility and open flags the view binds to. Disposal unhooks and disposes the key handling
 * service before the base class cleans up.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.NotepadDisplay.Interfaces;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.NotepadDisplay.Properties;

using InputKey = System.Windows.Input.Key;

namespace ZenteRix.Plugins.NotepadDisplay.ViewModel
{
    /// <summary>
    /// View model for the <see cref="NotepadDisplayView" />.
    /// </summary>
    internal sealed class NotepadDisplayViewModel : DisplayViewModelBase, INotepadDisplayViewModel
    {
        #region Fields
        private readonly IContextMenuManager contextMenuManager;
        /// <summary>
        /// Used only by the preview key handler, to translate a key and its modifiers before the
        /// Ctrl/Shift digit checks.
        /// </summary>
        private readonly IInputCommandService inputCommandService;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;
        /// <summary>
        /// Backing fields for the bound context menu properties, whose setters raise change
        /// notification only when the value actually differs.
        /// </summary>
        private Visibility contextMenuVisiblity;
        private bool isContextMenuOpen;

        /// <summary>
        /// Sentinel default for the legacy background colour lookup; any stored value other than
        /// this string triggers the migration in BackgroundColor.
        /// </summary>
        private const string None = "none";

        /// <summary>
        /// Shared converter that parses the stored padding string; for example "6, 6, 6, 6" gives a
        /// Thickness of 6 on every side.
        /// </summary>
        private static readonly ThicknessConverter ThicknessConverter = new ThicknessConverter();
        private static readonly Thickness DefaultPadding = new Thickness(6, 6, 6, 6);

        /// <summary>
        /// Lock registered with WPF for ContextMenuItems so the bound collection can be changed
        /// while the view reads it; InitialiseContextMenu takes the same lock when rebuilding the
        /// items.
        /// </summary>
        private readonly object contextMenuItemsLock = new object();
        #endregion // Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NotepadDisplayViewModel"/> class.
        /// </summary>
        public NotepadDisplayViewModel(
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterPropertiesController parameterPropertiesController,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IDisplayPropertiesController displayPropertiesController,
            IKeyHandlingServiceFactory keyHandlingServiceFactory,
            IShutdownProcessRegistry shutdownProcessRegistry,
            IActiveDisplayManager activeDisplayManager,
            IParameterSetProvider parameterSetProvider,
            IInputCommandService inputCommandService,
            IContextMenuManager contextMenuManager,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IWorkbookService workbookService,
            IDialogProvider dialogProvider,
            ISessionService sessionService,
            IAtlasMetrics metrics,
            ISignalBus signalBus,
            ILogger logger,
            IWindowLoader windowLoader) :
                base(logger, signalBus, metrics, atlasEnvironmentInfoProvider, dialogProvider, contextMenuManager,
                    shutdownProcessRegistry, activeDisplayManager, dispatcherSchedulerProvider, sessionService, workbookService,
                    displayPropertiesController, parameterSetProvider, parameterSetProviderCacheService, parameterPropertiesController, windowLoader)
        {
            // Stored for this class's own methods: key translation, dirty-marking the workbook,
            // snapshot logging and status updates, and menu item creation.
            this.inputCommandService = inputCommandService;
            this.logger = logger;
            this.signalBus = signalBus;
            this.workbookService = workbookService;
            this.contextMenuManager = contextMenuManager;

            // One key handling service per display instance, keyed by InstanceIdentifier; the
            // subscription made here is removed and the service disposed in
            // OnDisposeManagedResources.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            keyHandlingService.PreviewKeyHandler += HandlePreviewKeyHandler;

            // Starts empty and is refilled each time ShowContextMenuCommand runs.
            ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();
            BindingOperations.EnableCollectionSynchronization(ContextMenuItems, contextMenuItemsLock);
            // Opening path: this command calls InitialiseContextMenu, which rebuilds the items and
            // then shows the menu.
            ShowContextMenuCommand = new DelegateCommand(InitialiseContextMenu);
            ExecuteContextMenuSnapshotToDataFileCommand =
                new DelegateCommand(ExecuteSnapshotToDataFileFromContextMenu);
        }
        #endregion // Constructors

        #region Public Properties
        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; private set; }

        /// <summary>
        /// The text is stored as given but always returned HTML-decoded. The setter compares the
        /// decoded incoming value with the decoded current one, so "a &amp;amp; b" replacing "a
        /// &amp; b" changes nothing. On a real change it stores the value undecoded and marks the
        /// workbook dirty so the edit is saved with it.
        /// </summary>
        public string DisplayText
        {
            get { return WebUtility.HtmlDecode(GetPropertyValue(string.Empty, nameof(DisplayText))); }
            set
            {
                string decodedValue = WebUtility.HtmlDecode(value);
                if (DisplayText != decodedValue)
                {
                    SetPropertyValue(value, nameof(DisplayText));
                    workbookService.SetWorkbookDirty();
                }
            }
        }

        public ICommand ExecuteContextMenuSnapshotToDataFileCommand { get; }
        public ICommand ShowContextMenuCommand { get; }
        #endregion // Public Properties

        #region Private Methods

        /// <summary>
        /// Decides which keys are marked not suppressed and returned from early: PageUp and
        /// PageDown, Ctrl+Q with Control as the only modifier, and any digit or OemMinus pressed
        /// with Ctrl or Shift after translation. Every other key is marked suppressed when it comes
        /// from a TextBox. For example, Ctrl+Shift+Q fails the exact Ctrl+Q test, is not a digit,
        /// and so ends up suppressed in a TextBox.
        /// </summary>
        void HandlePreviewKeyHandler(object sender, KeyInputInfo e)
        {
            if (e.Key == InputKey.PageUp || e.Key == InputKey.PageDown)
            {
                e.IsSuppressed = false;
                return;
            }

            if (e.Modifiers == ModifierKeys.Control && e.Key == InputKey.Q)
            {
                e.IsSuppressed = false;
                return;
            }
            
            // Copied so TranslateKey can rewrite the modifiers by ref without touching
            // e.Modifiers; the checks below use the translated key and modifiers.
            var modifiers = e.Modifiers;
            var key = inputCommandService.TranslateKey(e.Key, ref modifiers);

            // Either flag is enough, so Ctrl+Shift+5 also matches, while Alt without Ctrl or Shift
            // skips this block.
            if ((modifiers & ModifierKeys.Control) == ModifierKeys.Control || (modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                // Top-row and numeric-keypad digits are handled alike.
                switch (key)
                {
                    case InputKey.D0:
                    case InputKey.NumPad0:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D1:
                    case InputKey.NumPad1:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D2:
                    case InputKey.NumPad2:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D3:
                    case InputKey.NumPad3:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D4:
                    case InputKey.NumPad4:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D5:
                    case InputKey.NumPad5:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D6:
                    case InputKey.NumPad6:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D7:
                    case InputKey.NumPad7:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D8:
                    case InputKey.NumPad8:
                        e.IsSuppressed = false;
                        return;
                    case InputKey.D9:
                    case InputKey.NumPad9:
                        e.IsSuppressed = false;
                        return;
                }

                if (key == InputKey.OemMinus)
                {
                    e.IsSuppressed = false;
                    return;
                }
            }

            // Only keys from a TextBox get IsSuppressed set to true; from any other sender the
            // flag keeps whatever value it arrived with.
            if (sender is System.Windows.Controls.TextBox)
            {
                e.IsSuppressed = true; // always suppress to allow keys to flow through to TextBox!
            }
        }


        #endregion // Private Methods

        #region ContextMenu

        /// <summary>
        /// Bound by the view and set to Visible when the menu is opened; the setter notifies only
        /// on a real change.
        /// </summary>
        public Visibility ContextMenuVisiblity
        {
            get { return contextMenuVisiblity; }
            set
            {
                if (contextMenuVisiblity == value)
                {
                    return;
                }

                contextMenuVisiblity = value;
                NotifyPropertyChanged(nameof(ContextMenuVisiblity));
            }
        }

        /// <summary>
        /// Rebuilds the items under the collection lock on every opening, so the menu reflects the
        /// current state, then makes it visible and open.
        /// </summary>
        public void InitialiseContextMenu()
        {
            lock (contextMenuItemsLock)
            {
                ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
            }

            ShowContextMenu();
        }

        /// <summary>
        /// Set to true by ShowContextMenu; the view may also write it back through the binding, and
        /// the setter notifies only on change.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get { return isContextMenuOpen; }
            set
            {
                if (isContextMenuOpen == value)
                {
                    return;
                }

                isContextMenuOpen = value;
                NotifyPropertyChanged(nameof(IsContextMenuOpen));
            }
        }

        /// <summary>
        /// Item order is the snapshot-to-file entry first, then the keyboard-shortcut entries from
        /// GetContextMenuKeyboardShortcutsItemsForDisplay(true), then the base class's own items.
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            List<IContextMenuItemViewModel> contextMenuItemViewModels = new List<IContextMenuItemViewModel>
            {
                contextMenuManager.CreateMenuItem(Properties.Resources.ContextMenuTextSnapshotToDataFile,
                    executeCommand: ExecuteContextMenuSnapshotToDataFileCommand,
                    isEnabled: true)
            };
            contextMenuItemViewModels.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(true));
            contextMenuItemViewModels.AddRange(base.GetContextMenuItemsForDisplay());

            return contextMenuItemViewModels;
        }

        /// <summary>
        /// Raises both bound flags; no other code shown sets them back.
        /// </summary>
        private void ShowContextMenu()
        {
            ContextMenuVisiblity = Visibility.Visible;
            IsContextMenuOpen = true;
        }


        /// <summary>
        /// Writes the current decoded DisplayText to a .txt file whose name SnapshotFileHelper
        /// builds from the display type and the display's title. A null name ends the method with
        /// nothing written. Success and failure are both reported through LogAndStatusBarHelper,
        /// with the last argument marking the error case.
        /// </summary>
        private void ExecuteSnapshotToDataFileFromContextMenu()
        {
            var fileName = SnapshotFileHelper.GenerateFileName(logger, signalBus, 
                Properties.Resources.TextDisplayType, Display.Title,
                "\\DorroTor Applied Technologies\\ATLAS 10\\Snapshots", ".txt", SnapshotFileHelper.FileGenerationType.ManualSnapshotSave, true);
            if (fileName == null)
            {
                return;
            }
            try
            {
                // StreamWriter creates or overwrites the file using UTF-8 by default, and
                // disposing it flushes the text.
                using (var writer = new System.IO.StreamWriter(fileName))
                {
                    writer.Write(DisplayText);
                }
                    

                string notificationMessage = Properties.Resources.TextCreatedNewSnapshotFileWithPadding + fileName;                    
                LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, notificationMessage, notificationMessage, false);
            }
            catch (Exception imageException)
            {    
                // The status bar text refers the user to the log, while the logged text below
                // carries the exception message instead.
                string notificationMessage = Properties.Resources.TextErrorGeneratingSnapshotFileWithPadding + fileName + Properties.Resources.TextSeeLogFileForMoreDetails;                    
                string logMessage = Properties.Resources.TextErrorGeneratingSnapshotFileWithPadding + fileName + Properties.Resources.TextExceptionWithPadding + imageException.Message;
                LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, notificationMessage, logMessage, true);
            }
        }


        #endregion // ContextMenu

        #region Display Properties
        /// <summary>
        /// Background colour is not selectable so we do not wish to store this in the workbook file however, 
        /// the notepad seems to have stored these colour being part of the workbook in the past 
        /// so we pull it out only in that case.
        /// </summary>
        private string DisplayBackgroundPrimaryColor => GetPropertyValue(None, nameof(DisplayBackgroundPrimaryColor));
        

        /// <summary>
        /// Migrates a legacy background colour. If DisplayBackgroundPrimaryColor holds anything
        /// other than "none", both legacy keys are removed from the model and the colour is written
        /// through this property's setter. The assignment's value is then returned, so later reads
        /// take the normal path. Otherwise the stored BackgroundColor is returned, defaulting to
        /// AtlasColors.NotePad.
        /// </summary>
        public override ZenteRix.Api.Core.AtlasColor BackgroundColor
        {
            get
            {
                string displayBgPrimaryColor = DisplayBackgroundPrimaryColor;
                if(displayBgPrimaryColor != None)
                {
                    Model.RemoveValue(nameof(DisplayBackgroundPrimaryColor));
                    Model.RemoveValue("DisplayBackgroundSecondaryColor");
                    return this.BackgroundColor = new ZenteRix.Api.Core.AtlasColor(displayBgPrimaryColor);
                }
                return GetPropertyValue(AtlasColors.NotePad, nameof(BackgroundColor));
            }
            set
            {
                // Uses the SetPropertyValue overload that is given the current value along with
                // the new one.
                SetPropertyValue(this.BackgroundColor, value, nameof(BackgroundColor));
            }
        }

        /// <summary>
        /// Defaults to Left when nothing is stored; the setter writes only when the value differs.
        /// </summary>
        public HorizontalAlignment TextBoxHorizontalAlignment
        {
            get { return GetPropertyValue(HorizontalAlignment.Left, nameof(TextBoxHorizontalAlignment)); }
            set
            {
                if (TextBoxHorizontalAlignment == value)
                {
                    return;
                }

                SetPropertyValue(value, nameof(TextBoxHorizontalAlignment));
            }
        }

        /// <summary>
        /// Defaults to Top when nothing is stored; the setter writes only when the value differs.
        /// </summary>
        public VerticalAlignment TextBoxVerticalAlignment
        {
            get { return GetPropertyValue(VerticalAlignment.Top, nameof(TextBoxVerticalAlignment)); }
            set
            {
                if (TextBoxVerticalAlignment == value)
                {
                    return;
                }

                SetPropertyValue(value, nameof(TextBoxVerticalAlignment));
            }
        }

        /// <summary>
        /// The padding is read as a string, defaulting to "6, 6, 6, 6", and parsed on every read; a
        /// null conversion result falls back to DefaultPadding. The setter compares against that
        /// parsed value and stores the Thickness itself when it differs.
        /// </summary>
        public Thickness TextBoxPadding
        {
            get
            {
                string value = GetPropertyValue("6, 6, 6, 6", nameof(TextBoxPadding));
                object padding = ThicknessConverter.ConvertFrom(value);
                return padding != null ? (Thickness)padding : DefaultPadding;
            }
            set
            {
                if (TextBoxPadding == value)
                {
                    return;
                }

                SetPropertyValue(value, nameof(TextBoxPadding));
            }
        }

        /// <summary>
        /// The colour is held as a string defaulting to "Black"; string equality is ordinal and
        /// case-sensitive, so writing "black" over "Black" counts as a change and is stored.
        /// </summary>
        public string TextColor
        {
            get { return GetPropertyValue("Black", nameof(TextColor)); }
            set
            {
                if (TextColor == value)
                {
                    return;
                }

                SetPropertyValue(value, nameof(TextColor));
            }
        }

        /// <summary>
        /// The default is a new Segoe UI FontFamily on every read, so the setter compares with
        /// Equals rather than by reference before storing.
        /// </summary>
        public FontFamily TextFontFamily
        {
            get { return GetPropertyValue(new FontFamily("Segoe UI"), nameof(TextFontFamily)); }
            set
            {
                if (TextFontFamily.Equals(value))
                {
                    return;
                }

                SetPropertyValue(value, nameof(TextFontFamily));
            }
        }

        /// <summary>
        /// Defaults to 12 when nothing is stored; the setter writes only when the size differs.
        /// </summary>
        public int TextFontSize
        {
            get { return GetPropertyValue(12, nameof(TextFontSize)); }
            set
            {
                if (TextFontSize == value)
                {
                    return;
                }

                SetPropertyValue(value, nameof(TextFontSize));
            }
        }
        #endregion // Display Properties

        #region IDisplayPropertiesProvider
        /// <summary>
        /// Identifies this display's properties by the NotepadDisplay type name.
        /// </summary>
        public override string Key => nameof(NotepadDisplay);
        #endregion // IDisplayPropertiesProvider     

        #region IDataModelPopulatedListener
        public override void InitialiseModel()
        {
            // Nothing to do here.
        }
        #endregion // IDataModelPopulatedListener

        #region IDisposable Overrides
        /// <summary>
        /// Removes the handler added in the constructor, then disposes the key handling service,
        /// before the base cleanup runs.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            keyHandlingService.PreviewKeyHandler -= HandlePreviewKeyHandler;
            keyHandlingService.Dispose();

            base.OnDisposeManagedResources(); // MUST BE CALLED LAST!
        }
        #endregion // IDisposable Overrides

        /// <summary>
        /// The properties view name comes from the plugin's resources.
        /// </summary>
        public override string DisplayPropertiesViewName => Properties.Resources.DisplayPropertiesViewName;
    }
}
