/*
 * Exposes the settings of a numeric display to a property grid, with each public property reading
 * through to the display view model held by the base class as ViewModel. The hand-written setters
 * store a new value only when it differs from the current one and the display is selected, then
 * raise a change notification. Colours kept as strings on the display view model are parsed into
 * WPF Color values on read and turned back into strings on write. Paddings are normalised before
 * they are compared. Attributes give each property a localized category, name, description and an
 * order within its category. GetPropertyReadOnly locks some properties according to companion
 * flags, and those flags carry RefreshProperties.All so the grid asks again after a toggle.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.NumericDisplay.Interfaces;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;
using ZenteRix.Plugins.NumericDisplay.Properties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace ZenteRix.Plugins.NumericDisplay.ViewModel
{
    /// <summary>
    /// Apart from SortComparer this class keeps no state of its own, since every getter reads
    /// ViewModel directly. The grid therefore shows whatever the wrapped display view model
    /// currently holds, including changes made outside the grid.
    /// </summary>
    internal sealed class NumericDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<INumericDisplayViewModel>, INumericDisplayPropertiesViewModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NumericDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
            // OrderedCategories is static, so its initializer has run before any instance
            // constructor even though it appears later in the source. The comparer is built once
            // per instance and exposed through SortComparer.
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// Ranks categories by their localized display name, with General as 0 and Data as 1. The
        /// keys are resolved from Resources once, at type initialization. Equal strings for the two
        /// resources would make this initializer throw, because Dictionary rejects duplicate keys.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            { Resources.DisplayPropertyCategoryGeneral, 0 },
            { Resources.DisplayPropertyCategoryData, 1 }
        };

        #region Properties

        /// <summary>
        /// Hidden from the grid with Browsable(false), so it is not listed as an editable setting
        /// even though it is public.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        #region General

        /// <summary>
        /// The Editor attribute replaces the default editor with AtlasColorPropertyEditor for this
        /// Color property. The other colour properties below use the same editor.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDisplayBackgroundColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDisplayBackgroundColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof (ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            // Converts the display's own colour type into System.Windows.Media.Color on every
            // read, so the grid always shows the stored value.
            get => ViewModel.BackgroundColor.ToMediaColor();
            // The change check and the write are handed to SetPropertyValue, which receives the
            // current value, the new value and a callback that converts the colour back to the
            // display's type.
            set => SetPropertyValue(BackgroundColor, value, v => ViewModel.BackgroundColor = v.ToAtlasColor());
        }

        #endregion

        #region Alignment

        /// <summary>
        /// Alignment of the parameter name text. Display Order 0 puts it first within the Alignment
        /// category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryAlignment", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextNameAlignmentName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextNameAlignmentDescription", typeof(Resources))]
        [Display(Order = 0)]
        public ParameterTextAlignmentOptions ParametersTextNameAlignment
        {
            get => ViewModel.ParametersTextNameAlignment;
            set
            {
                // The early return skips a redundant notification when nothing changed, and leaves
                // the display untouched while it is not selected. The same guard appears in every
                // hand-written setter below.
                if (ParametersTextNameAlignment == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextNameAlignment = value;
                // The notification is raised only after the write, so a grid reading the property
                // back sees the new value.
                NotifyPropertyChanged(nameof(ParametersTextNameAlignment));
            }
        }

        /// <summary>
        /// Alignment of the parameter value text. It sits after the name alignment through Display
        /// Order 1.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryAlignment", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextValueAlignmentName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextValueAlignmentDescription", typeof(Resources))]
        [Display(Order = 1)]
        public ParameterTextAlignmentOptions ParametersTextValueAlignment
        {
            get => ViewModel.ParametersTextValueAlignment;
            set
            {
                // If the display is not selected, the edit is dropped and no notification is
                // raised, so the grid keeps showing the old value on its next read.
                if (ParametersTextValueAlignment == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextValueAlignment = value;
                NotifyPropertyChanged(nameof(ParametersTextValueAlignment));
            }
        }

        #endregion

        #region Colours

        #region Colours - Background

        /// <summary>
        /// Boolean flag in the background colours category, passed straight to the display view
        /// model.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursBackground", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDisplayBackgroundApplyWarningCriticalName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDisplayBackgroundApplyWarningCriticalDescription", typeof(Resources))]
        [Display(Order = 2)]
        public bool DisplayBackgroundColourApplyWarningAndCritical
        {
            get => ViewModel.DisplayBackgroundColourApplyWarningAndCritical;
            set
            {
                // Same guard as the other setters: an unchanged value or an unselected display
                // leaves the stored flag as it is.
                if (DisplayBackgroundColourApplyWarningAndCritical == value || !ViewModel.IsSelected) return;
                ViewModel.DisplayBackgroundColourApplyWarningAndCritical = value;
                NotifyPropertyChanged(nameof(DisplayBackgroundColourApplyWarningAndCritical));
            }
        }

        /// <summary>
        /// This property's name says "Parameter" while its resource keys say "DisplayBackground".
        /// It is bound by its property name, so the two must not be assumed to match.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursBackground", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDisplayBackgroundUseParameterForegroundColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDisplayBackgroundUseParameterForegroundColourDescription", typeof(Resources))]
        [Display(Order = 3)]
        public bool ParameterBackgroundColourUseParameterForegroundColour
        {
            get => ViewModel.ParameterBackgroundColourUseParameterForegroundColour;
            set
            {
                // The write goes to the identically named member of ViewModel, and the
                // notification uses nameof, so renaming keeps both in step.
                if (ParameterBackgroundColourUseParameterForegroundColour == value || !ViewModel.IsSelected) return;
                ViewModel.ParameterBackgroundColourUseParameterForegroundColour = value;
                NotifyPropertyChanged(nameof(ParameterBackgroundColourUseParameterForegroundColour));
            }
        }
        #endregion

        #region Colours - Text

        /// <summary>
        /// First of the text colour flags, ordered 0 in its category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextApplyCriticalColourToTextName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextApplyCriticalColourToTextDescription", typeof(Resources))]
        [Display(Order = 0)]
        public bool ParametersTextApplyCriticalColourToText
        {
            get => ViewModel.ParametersTextApplyCriticalColourToText;
            set
            {
                // Only a real change on a selected display reaches ViewModel.
                if (ParametersTextApplyCriticalColourToText == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextApplyCriticalColourToText = value;
                NotifyPropertyChanged(nameof(ParametersTextApplyCriticalColourToText));
            }
        }

        /// <summary>
        /// Flag for applying the warning colour to text, ordered 1 in the text colours category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextApplyWarningColourToTextName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextApplyWarningColourToTextDescription", typeof(Resources))]
        [Display(Order = 1)]
        public bool ParametersTextApplyWarningColourToText
        {
            get => ViewModel.ParametersTextApplyWarningColourToText;
            set
            {
                if (ParametersTextApplyWarningColourToText == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextApplyWarningColourToText = value;
                NotifyPropertyChanged(nameof(ParametersTextApplyWarningColourToText));
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-read every property after this one changes. That
        /// is how ParametersTextSingleColour gets its read-only state re-evaluated, since this
        /// setter only notifies its own name.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextUseSingleColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextUseSingleColourDescription", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 2)]
        public bool ParametersTextUseSingleColour
        {
            get => ViewModel.ParametersTextUseSingleColour;
            set
            {
                // Toggling this flag decides whether ParametersTextSingleColour is editable; see
                // GetPropertyReadOnly.
                if (ParametersTextUseSingleColour == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextUseSingleColour = value;
                NotifyPropertyChanged(nameof(ParametersTextUseSingleColour));
            }
        }

        /// <summary>
        /// Single text colour. It is editable only while ParametersTextUseSingleColour is true.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextSingleColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextSingleColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 3)]
        public Color ParametersTextSingleColour
        {
            // ConvertFromString returns an object, which is cast to Color? here. A null stored
            // string yields null, and GetValueOrDefault then gives default(Color) with all
            // channels zero. A string that cannot be parsed throws instead of falling back.
            get => ((Color?)ColorConverter.ConvertFromString(ViewModel.ParametersTextSingleColour)).GetValueOrDefault();
            // Stores the colour back as a string through ConvertToString, the form the getter
            // parses on its next read.
            set => SetPropertyValue(ParametersTextSingleColour, value, v => ViewModel.ParametersTextSingleColour = v.ConvertToString());
        }
        #endregion

        #region Colours - Selected Parameter

        /// <summary>
        /// Background colour for selected items, read and written through the same string round
        /// trip as the other colour properties.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursSelectedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertySelectedItemsBackgroundColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertySelectedItemsBackgroundColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof (ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 0)]
        public Color SelectedItemsBackgroundColour
        {
            // Parsed on every get, so the value is never cached here. Two reads of an unchanged
            // string give equal Color values.
            get => ((Color?)ColorConverter.ConvertFromString(ViewModel.SelectedItemsBackgroundColour)).GetValueOrDefault();
            set => SetPropertyValue(SelectedItemsBackgroundColour, value, v => ViewModel.SelectedItemsBackgroundColour = v.ConvertToString());
        }

        /// <summary>
        /// Foreground colour for selected items. It is locked while
        /// SelectedItemsUseParameterForegroundColour is true.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursSelectedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertySelectedItemsForegroundColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertySelectedItemsForegroundColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof (ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 1)]
        public Color SelectedItemsForegroundColour
        {
            // Same parsing rule: a null stored string shows as default(Color), and an unparseable
            // string throws.
            get => ((Color?)ColorConverter.ConvertFromString(ViewModel.SelectedItemsForegroundColour)).GetValueOrDefault();
            set => SetPropertyValue(SelectedItemsForegroundColour, value, v => ViewModel.SelectedItemsForegroundColour = v.ConvertToString());
        }
        /// <summary>
        /// RefreshProperties.All lets the grid pick up the changed read-only state of
        /// SelectedItemsForegroundColour as soon as this flag changes.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryColoursSelectedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertySelectedItemsUseParameterForegroundColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertySelectedItemsUseParameterForegroundColourDescription", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 2)]
        public bool SelectedItemsUseParameterForegroundColour
        {
            get => ViewModel.SelectedItemsUseParameterForegroundColour;
            set
            {
                // Setting this to true makes SelectedItemsForegroundColour read-only. The check in
                // GetPropertyReadOnly is not negated, unlike the other three cases.
                if (SelectedItemsUseParameterForegroundColour == value || !ViewModel.IsSelected) return;
                ViewModel.SelectedItemsUseParameterForegroundColour = value;
                NotifyPropertyChanged(nameof(SelectedItemsUseParameterForegroundColour));
            }
        }

        #endregion

        #region Colours - Ranges

        /// <summary>
        /// Critical colour in the Ranges category, stored on the display view model as a string.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryRanges", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterColourCriticalName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterColourCriticalDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 0)]
        public Color ParametersColourCritical
        {
            // Read through ColorConverter on every get, as with the other string-backed colours.
            get => ((Color?)ColorConverter.ConvertFromString(ViewModel.ParametersColourCritical)).GetValueOrDefault();
            set => SetPropertyValue(ParametersColourCritical, value, v => ViewModel.ParametersColourCritical = v.ConvertToString());
        }

        /// <summary>
        /// Warning colour in the Ranges category, placed after the critical colour through Display
        /// Order 1.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryRanges", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterColourWarningName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterColourWarningDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 1)]
        public Color ParametersColourWarning
        {
            // Delegates to SetPropertyValue with a callback that writes the string form.
            get => ((Color?)ColorConverter.ConvertFromString(ViewModel.ParametersColourWarning)).GetValueOrDefault();
            set => SetPropertyValue(ParametersColourWarning, value, v => ViewModel.ParametersColourWarning = v.ConvertToString());
        }

        #endregion

        #endregion

        #region Fonts

        /// <summary>
        /// Font family for parameter text, kept as a string on the display view model and exposed
        /// as a FontFamily object.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryFonts", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextFontFamilyName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextFontFamilyDescription", typeof(Resources))]
        [Display(Order = 0)]
        public FontFamily ParametersTextFontFamily
        {
            // Builds a new FontFamily from the stored string on every read, so the object returned
            // differs on each call.
            get => (FontFamily)FontFamilyConverter.ConvertFromString(ViewModel.ParametersTextFontFamily);
            set
            {
                // static object.Equals is used because FontFamily is a reference type. It
                // tolerates null on either side and defers to the type's own Equals, so a freshly
                // built but equal family is treated as unchanged.
                if (Equals(ParametersTextFontFamily, value) || !ViewModel.IsSelected) return;
                // Converted back to its string form before storing, which keeps the display view
                // model free of WPF font objects.
                ViewModel.ParametersTextFontFamily = FontFamilyConverter.ConvertToString(value);
                NotifyPropertyChanged(nameof(ParametersTextFontFamily));
            }
        }

        /// <summary>
        /// Decides whether the fixed size below can be edited. RefreshProperties.All also makes the
        /// grid re-query read-only states.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryFonts", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextUseFixedFontSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextUseFixedFontSizeDescription", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 1)]
        public bool ParametersTextFontUseFixedSize
        {
            get => ViewModel.ParametersTextFontUseFixedSize;
            set
            {
                // When the flag is unchanged or the display is not selected, neither notification
                // fires.
                if (ParametersTextFontUseFixedSize == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextFontUseFixedSize = value;
                NotifyPropertyChanged(nameof(ParametersTextFontUseFixedSize));
                // ParametersTextFontUserSelectedFixedSize is notified too, because its read-only
                // state in GetPropertyReadOnly depends on this flag. For example, turning the flag
                // on unlocks the size field at once.
                NotifyPropertyChanged(nameof(ParametersTextFontUserSelectedFixedSize));
            }
        }

        /// <summary>
        /// Fixed font size entered by the user. It is locked while ParametersTextFontUseFixedSize
        /// is false.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryFonts", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterTextUserSelectedFixedFontSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterTextUserSelectedFixedFontSizeDescription", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 2)]
        public int ParametersTextFontUserSelectedFixedSize
        {
            // Plain int pass-through. No range is applied here, so zero or negative values reach
            // the display view model unchanged.
            get => ViewModel.ParametersTextFontUserSelectedFixedSize;
            set
            {
                // Compared before writing, so re-entering the current size raises no notification.
                if (ParametersTextFontUserSelectedFixedSize == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextFontUserSelectedFixedSize = value;
                NotifyPropertyChanged(nameof(ParametersTextFontUserSelectedFixedSize));
            }
        }

        #endregion

        #region Texts / Displayed Items

        /// <summary>
        /// First of the displayed item flags. Display Order 0 to 9 fixes their sequence within the
        /// category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowNameName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowNameDescription", typeof(Resources))]
        [Display(Order = 0)]
        public bool ParametersTextShowName
        {
            get => ViewModel.ParametersTextShowName;
            set
            {
                // Same guard pattern: no write and no notification unless the value changed and
                // the display is selected.
                if (ParametersTextShowName == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowName = value;
                NotifyPropertyChanged(nameof(ParametersTextShowName));
            }
        }

        /// <summary>
        /// Flag for showing the parameter description, ordered 1.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowDescriptionName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowDescriptionDescription", typeof(Resources))]
        [Display(Order = 1)]
        public bool ParametersTextShowDescription
        {
            get => ViewModel.ParametersTextShowDescription;
            set
            {
                if (ParametersTextShowDescription == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowDescription = value;
                NotifyPropertyChanged(nameof(ParametersTextShowDescription));
            }
        }

        /// <summary>
        /// Flag for the status indicator, ordered 2.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowStatusIndicatorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowStatusIndicatorDescription", typeof(Resources))]
        [Display(Order = 2)]
        public bool ParametersTextShowStatusIndicator
        {
            get => ViewModel.ParametersTextShowStatusIndicator;
            set
            {
                if (ParametersTextShowStatusIndicator == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowStatusIndicator = value;
                NotifyPropertyChanged(nameof(ParametersTextShowStatusIndicator));
            }
        }

        /// <summary>
        /// Flag for showing the value, ordered 3.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowValueName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowValueDescription", typeof(Resources))]
        [Display(Order = 3)]
        public bool ParametersTextShowValue
        {
            get => ViewModel.ParametersTextShowValue;
            set
            {
                if (ParametersTextShowValue == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowValue = value;
                NotifyPropertyChanged(nameof(ParametersTextShowValue));
            }
        }

        /// <summary>
        /// Flag for showing units, ordered 4.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowUnitsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowUnitsDescription", typeof(Resources))]
        [Display(Order = 4)]
        public bool ParametersTextShowUnits
        {
            get => ViewModel.ParametersTextShowUnits;
            set
            {
                if (ParametersTextShowUnits == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowUnits = value;
                NotifyPropertyChanged(nameof(ParametersTextShowUnits));
            }
        }

        /// <summary>
        /// Flag for showing signs, ordered 5.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowSignsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowSignsDescription", typeof(Resources))]
        [Display(Order = 5)]
        public bool ParametersTextShowSigns
        {
            get => ViewModel.ParametersTextShowSigns;
            set
            {
                if (ParametersTextShowSigns == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowSigns = value;
                NotifyPropertyChanged(nameof(ParametersTextShowSigns));
            }
        }

        /// <summary>
        /// Flag for the critical indicator, ordered 6.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowCriticalIndicatorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowCriticalIndicatorDescription", typeof(Resources))]
        [Display(Order = 6)]
        public bool ParametersTextShowCriticalIndicator
        {
            get => ViewModel.ParametersTextShowCriticalIndicator;
            set
            {
                if (ParametersTextShowCriticalIndicator == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowCriticalIndicator = value;
                NotifyPropertyChanged(nameof(ParametersTextShowCriticalIndicator));
            }
        }

        /// <summary>
        /// Flag for the warning indicator, ordered 7.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowWarningIndicatorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowWarningIndicatorDescription", typeof(Resources))]
        [Display(Order = 7)]
        public bool ParametersTextShowWarningIndicator
        {
            get => ViewModel.ParametersTextShowWarningIndicator;
            set
            {
                if (ParametersTextShowWarningIndicator == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowWarningIndicator = value;
                NotifyPropertyChanged(nameof(ParametersTextShowWarningIndicator));
            }
        }

        /// <summary>
        /// Flag for the down indicator, ordered 8.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowDownIndicatorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowDownIndicatorDescription", typeof(Resources))]
        [Display(Order = 8)]
        public bool ParametersTextShowDownIndicator
        {
            get => ViewModel.ParametersTextShowDownIndicator;
            set
            {
                if (ParametersTextShowDownIndicator == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowDownIndicator = value;
                NotifyPropertyChanged(nameof(ParametersTextShowDownIndicator));
            }
        }

        /// <summary>
        /// Flag for the up indicator, ordered 9 and last in this category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDisplayedItems", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersTextShowUpIndicatorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersTextShowUpIndicatorDescription", typeof(Resources))]
        [Display(Order = 9)]
        public bool ParametersTextShowUpIndicator
        {
            get => ViewModel.ParametersTextShowUpIndicator;
            set
            {
                if (ParametersTextShowUpIndicator == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersTextShowUpIndicator = value;
                NotifyPropertyChanged(nameof(ParametersTextShowUpIndicator));
            }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Controls whether DisplayGridColour is editable. RefreshProperties.All makes the grid
        /// re-check that after a toggle.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryGrid", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowGridName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowGridDescription", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 0)]
        public bool DisplayShowGrid
        {
            get => ViewModel.DisplayShowGrid;
            set
            {
                // Turning the grid off leaves the stored grid colour as it is and only locks its
                // editor.
                if (DisplayShowGrid == value || !ViewModel.IsSelected) return;
                ViewModel.DisplayShowGrid = value;
                NotifyPropertyChanged(nameof(DisplayShowGrid));
            }
        }

        /// <summary>
        /// Grid line colour. It is editable only while DisplayShowGrid is true.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryGrid", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyGridColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyGridColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 1)]
        public Color DisplayGridColour
        {
            // Same string-to-Color parse as the other colours, with default(Color) for a null
            // stored string.
            get => ((Color?)ColorConverter.ConvertFromString(ViewModel.DisplayGridColour)).GetValueOrDefault();
            set => SetPropertyValue(DisplayGridColour, value, v => ViewModel.DisplayGridColour = v.ConvertToString());
        }

        #endregion

        #region Padding

        /// <summary>
        /// Border padding. Incoming values are normalised before they are compared or stored.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryPadding", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyPaddingBorderName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyPaddingBorderDescription", typeof(Resources))]
        [Display(Order = 0)]
        public Thickness PaddingDisplayBorder
        {
            get => ViewModel.PaddingDisplayBorder;
            set
            {
                // The value is normalised first, so both the equality check and the stored value
                // use the adjusted thickness. An edit that normalises to the current value is
                // therefore ignored.
                var validatedValue = value.ValidatePositiveOnlyThickness();
                // Thickness equality compares all four sides, so a change to any single side
                // counts as a change.
                if (PaddingDisplayBorder == validatedValue || !ViewModel.IsSelected) return;
                ViewModel.PaddingDisplayBorder = validatedValue;
                NotifyPropertyChanged(nameof(PaddingDisplayBorder));
            }
        }

        /// <summary>
        /// Item padding, handled the same way as the border padding.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryPadding", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyPaddingItemName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyPaddingItemDescription", typeof(Resources))]
        [Display(Order = 1)]
        public Thickness PaddingDisplayItem
        {
            get => ViewModel.PaddingDisplayItem;
            set
            {
                // Uses the same normalisation as PaddingDisplayBorder, so both paddings obey one
                // rule.
                var validatedValue = value.ValidatePositiveOnlyThickness();
                if (PaddingDisplayItem == validatedValue || !ViewModel.IsSelected) return;
                ViewModel.PaddingDisplayItem = validatedValue;
                NotifyPropertyChanged(nameof(PaddingDisplayItem));
            }
        }

        /// <summary>
        /// Column padding as a plain int. RefreshProperties.All makes the grid re-read all
        /// properties after it changes.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryPadding", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyCategoryPaddingColumnsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyCategoryPaddingColumnsDescription", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 2)]
        public int PaddingColumns
        {
            get => ViewModel.PaddingColumns;
            set
            {
                // No normalisation is applied here, unlike the two Thickness paddings above.
                if (PaddingColumns == value || !ViewModel.IsSelected) return;
                ViewModel.PaddingColumns = value;
                NotifyPropertyChanged(nameof(PaddingColumns));
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Data category, which ranks 1 in OrderedCategories. The type is written fully qualified,
        /// so the enum comes from the common display property options.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDateAutoRefreshRateHzName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDataAutoRefreshRateHzDescription", typeof(Resources))]
        [Display(Order = 0)]
        public Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get => ViewModel.AutoDataRefreshRateHz;
            set
            {
                // Enum values compare by value, so choosing the current rate again does nothing.
                if (AutoDataRefreshRateHz == value || !ViewModel.IsSelected) return;
                ViewModel.AutoDataRefreshRateHz = value;
                NotifyPropertyChanged(nameof(AutoDataRefreshRateHz));
            }
        }

        /// <summary>
        /// Flag for prefixing hexadecimal values with 0x, placed after the refresh rate in the Data
        /// category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParametersValueFormattingShowLeadingHexOxName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParametersValueFormattingShowLeadingHexOxDescription", typeof(Resources))]
        [Display(Order = 1)]
        public bool ParametersValueFormattingShowLeadingHexZeroX
        {
            get => ViewModel.ParametersValueFormattingShowLeadingHexZeroX;
            set
            {
                // Stored only when changed and the display is selected, like the other flags.
                if (ParametersValueFormattingShowLeadingHexZeroX == value || !ViewModel.IsSelected) return;
                ViewModel.ParametersValueFormattingShowLeadingHexZeroX = value;
                NotifyPropertyChanged(nameof(ParametersValueFormattingShowLeadingHexZeroX));
            }
        }

        #endregion

        #endregion
        
        #region Overridden
        
        /// <summary>
        /// Called with a property name and returns true when that property must not be edited. The
        /// state comes from the current flags on ViewModel each time the method is asked.
        /// </summary>
        public override bool GetPropertyReadOnly(string propertyName)
        {
            // The cases match string literals rather than nameof. A renamed property would
            // silently fall through to the base default.
            switch (propertyName)
            {
                // A grid that is switched off locks its colour; with DisplayShowGrid false this
                // returns true.
                case "DisplayGridColour":
                    return !ViewModel.DisplayShowGrid;
                // The fixed size is locked while fixed sizing is off.
                case "ParametersTextFontUserSelectedFixedSize":
                    return !ViewModel.ParametersTextFontUseFixedSize;
                // Not negated: the explicit foreground colour is locked while the parameter
                // foreground colour is in use.
                case "SelectedItemsForegroundColour":
                    return ViewModel.SelectedItemsUseParameterForegroundColour;
                // The single text colour is locked unless single colour mode is on.
                case "ParametersTextSingleColour":
                    return !ViewModel.ParametersTextUseSingleColour;
                // Every other property takes the base class's answer.
                default:
                    return base.GetPropertyReadOnly(propertyName);
            }
        }
        #endregion
    }
}
