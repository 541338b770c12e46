/*
 * Adapts the countdown timer display's view model for a property grid. Each property pairs
 * localized category, name and description resource keys with a display order, and forwards reads
 * and writes to ViewModel. Fonts and text colors are kept on ViewModel as strings, so the getters
 * parse them and the setters write the string form back. Most setters share one shape: return
 * early if the value equals the current one or ViewModel.IsSelected is false, otherwise write
 * through and call NotifyPropertyChanged. The color setters pass that work to SetPropertyValue
 * instead. The expiry hour and minute are clamped before the equality check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.CountdownTimerDisplay.Interfaces;
using ZenteRix.Plugins.CountdownTimerDisplay.Properties;

namespace ZenteRix.Plugins.CountdownTimerDisplay.ViewModel
{
    internal sealed class CountdownTimerDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<ICountdownTimerDisplayViewModel>, ICountdownTimerDisplayPropertiesViewModel
    {

        #region - Constructors -
        
        /// <summary>
        /// Hands the three services to the base unchanged; the class declares no fields, so every
        /// value lives on ViewModel.
        /// </summary>
        public CountdownTimerDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus)
              : base(displayPropertyService, workbookService, signalBus)
        {
           
        }
        #endregion

        #region - Properties -
        #region - Description Text -
        /// <summary>
        /// The string arguments are resource keys resolved against the Resources class, not label
        /// text, so each must match an entry there.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDescriptionText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDescriptionTextFontFamilyName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionTextFontFamilyDescription", typeof(Resources))]
        [Display(Order = 0)]
        public FontFamily DescriptionTextFontFamily
        {
            get
            {
                // The stored string is parsed through FontFamilyConverter; the as-cast yields null
                // rather than throwing when the result is not a FontFamily.
                return (FontFamilyConverter.ConvertFromString(ViewModel.DescriptionTextFontFamily) as FontFamily);
            }

            set
            {
                // The comparison calls the getter, so each set parses the stored string again;
                // while the view model is not selected the edit is dropped and no notification is
                // raised.
                if (DescriptionTextFontFamily == value || !ViewModel.IsSelected)
                { return; }
                
                // Written back as a string, the same form the getter parses.
                ViewModel.DescriptionTextFontFamily = FontFamilyConverter.ConvertToString(value);
                NotifyPropertyChanged(nameof(DescriptionTextFontFamily));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryDescriptionText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDescriptionTextFontSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionTextFontSizeDescription", typeof(Resources))]
        [Display(Order = 1)]
        public int DescriptionTextFontSize
        {
            get
            {
                return ViewModel.DescriptionTextFontSize;
            }

            set
            {
                // Example: setting 12 while the stored size is already 12 returns here, so no
                // change notification fires.
                if (DescriptionTextFontSize == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.DescriptionTextFontSize = value;
                NotifyPropertyChanged(nameof(DescriptionTextFontSize));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryDescriptionText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDescriptionTextColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionTextColorDescription", typeof(Resources))]
        [System.ComponentModel.Editor(typeof(ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid.AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 2)]
        public System.Windows.Media.Color DescriptionTextColor
        {
            get
            {
                // ConvertFromString returns an object; if it is not a Color, the nullable cast
                // gives null and GetValueOrDefault returns default(Color), with alpha, red, green
                // and blue all zero.
                return (System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.DescriptionTextColor) as System.Windows.Media.Color?).GetValueOrDefault();
            }

            set
            {
                // The current color, the new color, a lambda that stores the string form on
                // ViewModel, and the property name all go to SetPropertyValue, which does the
                // remaining work.
                SetPropertyValue(DescriptionTextColor, value, v => ViewModel.DescriptionTextColor = v.ConvertToString(), nameof(DescriptionTextColor));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryDescriptionText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDescriptionTextValuePreExpiryName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionTextValuePreExpiryDescription", typeof(Resources))]
        [Display(Order = 4)]
        public string DescriptionTextValuePreExpiry
        {
            get
            {
                return ViewModel.DescriptionTextValuePreExpiry;
            }

            set
            {
                // Strings compare ordinally, so only an exact match with the current text is
                // skipped; null or empty text is stored as given.
                if (DescriptionTextValuePreExpiry == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.DescriptionTextValuePreExpiry = value;
                NotifyPropertyChanged(nameof(DescriptionTextValuePreExpiry));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryDescriptionText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDescriptionTextValueAfterExpiryName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionTextValueAfterExpiryDescription", typeof(Resources))]
        [Display(Order = 5)]
        public string DescriptionTextValueAfterExpiry
        {
            get
            {
                return ViewModel.DescriptionTextValueAfterExpiry;
            }

            set
            {
                // Checked against its own current value only, independent of the pre-expiry text.
                if (DescriptionTextValueAfterExpiry == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.DescriptionTextValueAfterExpiry = value;
                NotifyPropertyChanged(nameof(DescriptionTextValueAfterExpiry));
            }
        }
        #endregion

        #region - Timer Text -

        [LocalizedCategory("DisplayPropertyCategoryTimerText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerTextFontFamilyName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerTextFontFamilyDescription", typeof(Resources))]
        public FontFamily TimerTextFontFamily
        {
            get
            {
                return (FontFamilyConverter.ConvertFromString(ViewModel.TimerTextFontFamily) as FontFamily);
            }

            set
            {
                if (TimerTextFontFamily == value || !ViewModel.IsSelected)
                { return; }

                // Same write path as the description font: ViewModel keeps only the converter's
                // string form.
                ViewModel.TimerTextFontFamily = FontFamilyConverter.ConvertToString(value);
                NotifyPropertyChanged(nameof(TimerTextFontFamily));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryTimerText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerTextFontSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerTextFontSizeDescription", typeof(Resources))]
        [Display(Order = 3)]
        public int TimerTextFontSize
        {
            get
            {
                return ViewModel.TimerTextFontSize;
            }

            set
            {
                if (TimerTextFontSize == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.TimerTextFontSize = value;
                NotifyPropertyChanged(nameof(TimerTextFontSize));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryTimerText", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerTextColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerTextColorDescription", typeof(Resources))]
        [System.ComponentModel.Editor(typeof(ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid.AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 4)]
        public System.Windows.Media.Color TimerTextColor
        {
            get
            {
                return (System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.TimerTextColor) as System.Windows.Media.Color?).GetValueOrDefault();
            }

            set
            {
                SetPropertyValue(TimerTextColor, value, v => ViewModel.TimerTextColor = v.ConvertToString(), nameof(TimerTextColor));
            }
        }
        #endregion

        #region - Display -

        [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDisplayBackgroundColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDisplayBackgroundDescription", typeof(Resources))]
        [System.ComponentModel.Editor(typeof(ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid.AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 2)]
        public System.Windows.Media.Color BackgroundColor
        {
            get
            {
                // Reads DisplayViewModel and converts with ToMediaColor, whereas the setter writes
                // to ViewModel after converting with ToAtlasColor.
                return DisplayViewModel.BackgroundColor.ToMediaColor();
            }

            set
            {
                SetPropertyValue(BackgroundColor, value, v => ViewModel.BackgroundColor = v.ToAtlasColor(), nameof(BackgroundColor));
            }
        }
        #endregion

        #region - Timer -

        [LocalizedCategory("DisplayPropertyCategoryTimer", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerModeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerModeDescription", typeof(Resources))]
        [Display(Order = 0)]
        public Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.CountdownTimerMode TimerMode
        {
            get
            {
                // Any value of the CountdownTimerMode type is passed through without a range
                // check.
                return ViewModel.TimerMode;
            }

            set
            {
                if (TimerMode == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.TimerMode = value;
                NotifyPropertyChanged(nameof(TimerMode));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryTimer", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerExpiryHourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerExpiryHourDescription", typeof(Resources))]
        [Display(Order = 1)]
        public int TimerExpiryHour
        {
            get
            {
                return ViewModel.TimerExpiryHour;
            }

            set
            {
                // Clamped into 0..23 before the no-change check: 30 becomes 23 and -5 becomes 0,
                // so entering 30 while the hour is already 23 changes nothing and raises no
                // notification.
                if (value < 0)
                    value = 0;
                if (value > 23)
                    value = 23;

                if (TimerExpiryHour == value || !ViewModel.IsSelected)
                { return; }

                // Reached only when the clamped hour differs from the stored one and the view
                // model is selected.
                ViewModel.TimerExpiryHour = value;
                NotifyPropertyChanged(nameof(TimerExpiryHour));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryTimer", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerExpiryMinuteName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerExpiryMinuteDescription", typeof(Resources))]
        [Display(Order = 2)]
        public int TimerExpiryMinute
        {
            get
            {
                return ViewModel.TimerExpiryMinute;
            }

            set
            {
                // Clamped into 0..59 in the same way: 75 is stored as 59 and -1 as 0.
                if (value < 0)
                    value = 0;
                if (value > 59)
                    value = 59;

                if (TimerExpiryMinute == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.TimerExpiryMinute = value;
                NotifyPropertyChanged(nameof(TimerExpiryMinute));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryTimer", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerOffsetHourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerOffsetHourDescription", typeof(Resources))]
        [Display(Order = 3)]
        public int TimerOffsetHour
        {
            get
            {
                return ViewModel.TimerOffsetHour;
            }

            set
            {
                // Offsets are not clamped: any int, including negative values or values above 23,
                // is written through.
                if (TimerOffsetHour == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.TimerOffsetHour = value;
                NotifyPropertyChanged(nameof(TimerOffsetHour));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryTimer", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTimerOffsetMinuteName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTimerOffsetMinuteDescription", typeof(Resources))]
        [Display(Order = 4)]
        public int TimerOffsetMinute
        {
            get
            {
                return ViewModel.TimerOffsetMinute;
            }

            set
            {
                // Like the offset hour, any int passes, so values outside 0..59 reach ViewModel
                // unchanged.
                if (TimerOffsetMinute == value || !ViewModel.IsSelected)
                { return; }

                ViewModel.TimerOffsetMinute = value;
                NotifyPropertyChanged(nameof(TimerOffsetMinute));
            }
        }
        #endregion
        #endregion

    }
}
