/*
 * Exposes the event display's settings as editable properties in a property grid. Each property
 * reads straight from the display view model and writes back through SetPropertyValue with a
 * setter lambda. Colours and the font family are converted between the WPF types the grid edits
 * and the string or platform colour forms the view model stores. Categories are ranked General,
 * Appearance, Search by a comparer built from a fixed table, and Display(Order) ranks properties
 * inside a category. ShowGrid and GridColour are linked: GridColour turns read-only while the grid
 * is hidden, and changing ShowGrid re-announces both.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.EventDisplay.Interfaces;
using ZenteRix.Plugins.Controls;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    internal sealed class EventDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<IEventDisplayViewModel>,
        IEventDisplayPropertiesViewModel, IConfigurationSortComparer
    {
        /// <summary>
        /// Hidden from the grid by Browsable(false); this is the comparer that orders the
        /// categories, assigned once in the constructor.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        /// <summary>
        /// Keys are the resource texts for the three category names that the LocalizedCategory
        /// attributes below use, read once when the type initializes; lower numbers sort first. If
        /// two of these resources had the same text, the initializer would throw an
        /// ArgumentException and type initialization would fail.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>()
        {
            { Properties.Resources.DisplayPropertyCategoryGeneral, 0 },
            { Properties.Resources.DisplayPropertyCategoryAppearance, 1 },
            { Properties.Resources.DisplayPropertyCategorySearch, 2 },
        };

        public EventDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService, ISignalBus signalBus) : base(
            displayPropertyService, workbookService, signalBus)
        {
            // Each instance gets its own comparer over the shared static table.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// The grid asks this per property name. GridColour is editable only while ShowGrid is
        /// true, so with ShowGrid false this returns true for GridColour; every other name falls
        /// through to the base rules.
        /// </summary>
        public override bool GetPropertyReadOnly(string propertyName)
        {
            if (propertyName == nameof(GridColour))
            {
                return !ViewModel.ShowGrid;
            }

            return base.GetPropertyReadOnly(propertyName);
        }

        [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyBackgroundColorName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyBackgroundColorDescription", typeof(Properties.Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            // Unlike the other properties, this reads from DisplayViewModel rather than ViewModel,
            // converting the platform colour to a WPF Color on each get; the setter converts back
            // with ToAtlasColor.
            get => DisplayViewModel.BackgroundColor.ToMediaColor();
            set => SetPropertyValue(BackgroundColor, value,
                                    v => DisplayViewModel.BackgroundColor = v.ToAtlasColor());
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyEnablePriorityBasedColouringLowName",
            typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyEnablePriorityBasedColouringLowDescription",
            typeof(Properties.Resources))]
        [Display(Order = 1)]
        public bool EnablePriorityBasedColouringLow
        {
            // The three priority flags share one pattern: the current value goes in as the old
            // value, and the lambda pushes the new value into the view model. Display orders 1, 2
            // and 3 keep Low, Medium and High in that sequence within Appearance.
            get => ViewModel.EnablePriorityBasedColouringLow;
            set => SetPropertyValue(EnablePriorityBasedColouringLow, value,
                                    v => ViewModel.EnablePriorityBasedColouringLow = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyEnablePriorityBasedColouringMediumName",
            typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyEnablePriorityBasedColouringMediumDescription",
            typeof(Properties.Resources))]
        [Display(Order = 2)]
        public bool EnablePriorityBasedColouringMedium
        {
            get => ViewModel.EnablePriorityBasedColouringMedium;
            set => SetPropertyValue(EnablePriorityBasedColouringMedium, value,
                                    v => ViewModel.EnablePriorityBasedColouringMedium = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyEnablePriorityBasedColouringHighName",
            typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyEnablePriorityBasedColouringHighDescription",
            typeof(Properties.Resources))]
        [Display(Order = 3)]
        public bool EnablePriorityBasedColouringHigh
        {
            get => ViewModel.EnablePriorityBasedColouringHigh;
            set => SetPropertyValue(EnablePriorityBasedColouringHigh, value,
                                    v => ViewModel.EnablePriorityBasedColouringHigh = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyShowColumnHeaderName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyShowColumnHeaderDescription",
            typeof(Properties.Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 4)]
        public bool ShowColumnHeader
        {
            // RefreshProperties.All makes the grid re-read every property after this one changes,
            // not just this one.
            get => ViewModel.ShowColumnHeader;
            set => SetPropertyValue(ShowColumnHeader, value, v => ViewModel.ShowColumnHeader = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyShowEventGroupNameName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyShowEventGroupNameDescription",
            typeof(Properties.Resources))]
        [Display(Order = 5)]
        public bool ShowEventGroupNameColumn
        {
            // The three column flags, with orders 5 to 7, are plain pass-throughs to the view
            // model in the same pattern as the priority flags.
            get => ViewModel.ShowEventGroupNameColumn;
            set => SetPropertyValue(ShowEventGroupNameColumn, value,
                                    v => ViewModel.ShowEventGroupNameColumn = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyShowEventIdName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyShowEventIdDescription", typeof(Properties.Resources))]
        [Display(Order = 6)]
        public bool ShowEventIdColumn
        {
            get => ViewModel.ShowEventIdColumn;
            set => SetPropertyValue(ShowEventIdColumn, value, v => ViewModel.ShowEventIdColumn = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyShowEventPriorityIconsName",
            typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyShowEventPriorityIconsDescription",
            typeof(Properties.Resources))]
        [Display(Order = 7)]
        public bool ShowEventPriorityIconColumn
        {
            get => ViewModel.ShowEventPriorityIconColumn;
            set => SetPropertyValue(ShowEventPriorityIconColumn, value,
                                    v => ViewModel.ShowEventPriorityIconColumn = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyFontFamilyName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyFontFamilyDescription", typeof(Properties.Resources))]
        [Display(Order = 8)]
        public FontFamily EventTextFontFamily
        {
            // The view model stores the font family as a string. Every get converts that string
            // into a FontFamily, and every set turns the chosen FontFamily back into its string
            // form before storing it.
            get => (FontFamily)FontFamilyConverter.ConvertFromString (ViewModel.EventTextFontFamily);
            set => SetPropertyValue(EventTextFontFamily, value, v => ViewModel.EventTextFontFamily =  FontFamilyConverter.ConvertToString(v));
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyFontSizeName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyFontSizeDescription", typeof(Properties.Resources))]
        [Display(Order = 9)]
        public int EventTextFontSize
        {
            get => ViewModel.EventTextFontSize;
            set => SetPropertyValue(EventTextFontSize, value, v => ViewModel.EventTextFontSize = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyShowGridName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyShowGridDescription", typeof(Properties.Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 10)]
        public bool ShowGrid
        {
            get => ViewModel.ShowGrid;
            // Bypasses SetPropertyValue and returns early when the value is unchanged or the
            // display is not selected, so a display that is not selected keeps its grid setting.
            // Otherwise it updates the view model and raises change notifications for ShowGrid and
            // then GridColour, so the grid re-asks GetPropertyReadOnly. For example, switching
            // ShowGrid from true to false on a selected display makes GridColour read-only.
            set
            {
                if (ShowGrid == value || !ViewModel.IsSelected)
                {
                    return;
                }

                ViewModel.ShowGrid = value;
                NotifyPropertyChanged(nameof(ShowGrid));
                NotifyPropertyChanged(nameof(GridColour));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyGridColourName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyGridColourDescription", typeof(Properties.Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 11)]
        public Color GridColour
        {
            // The view model keeps this colour as a string. If ColorConverter's result is not a
            // Color, the as-cast yields null and GetValueOrDefault returns default(Color) with
            // every channel zero. The setter stores the colour's string form via ConvertToString.
            get => (ColorConverter.ConvertFromString(ViewModel.GridColour) as Color?).GetValueOrDefault();
            set => SetPropertyValue(GridColour, value, v => ViewModel.GridColour = v.ConvertToString());
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertySelectEventWhenPanningName",
            typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertySelectEventWhenPanningDescription",
            typeof(Properties.Resources))]
        [Display(Order = 12)]
        public bool SelectEventWhenPanning
        {
            // Order 12 places this last among the Appearance properties declared here.
            get => ViewModel.SelectEventWhenPanning;
            set => SetPropertyValue(SelectEventWhenPanning, value,
                                    v => ViewModel.SelectEventWhenPanning = v);
        }

        [LocalizedCategory("DisplayPropertyCategorySearch", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyIncludeEventIdInSearchStringName",
            typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyIncludeEventIdInSearchStringDescription",
            typeof(Properties.Resources))]
        public bool IncludeEventIdInSearchString
        {
            // The three Search properties have no Display(Order), so the grid's default decides
            // their order within Search.
            get => ViewModel.IncludeEventIdInSearchString;
            set => SetPropertyValue(IncludeEventIdInSearchString, value,
                                    v => ViewModel.IncludeEventIdInSearchString = v);
        }

        [LocalizedCategory("DisplayPropertyCategorySearch", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyIncludeGroupNameInSearchStringName",
            typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyIncludeGroupNameInSearchStringDescription",
            typeof(Properties.Resources))]
        public bool IncludeGroupNameInSearchString
        {
            get => ViewModel.IncludeGroupNameInSearchString;
            set => SetPropertyValue(IncludeGroupNameInSearchString, value,
                                    v => ViewModel.IncludeGroupNameInSearchString = v);
        }

        [LocalizedCategory("DisplayPropertyCategorySearch", typeof(Properties.Resources))]
        [LocalizedDisplayName("DisplayPropertyPersistSearchTextName", typeof(Properties.Resources))]
        [LocalizedDescription("DisplayPropertyPersistSearchTextDescription",
            typeof(Properties.Resources))]
        public bool PersistSearchTextInWorkbook
        {
            get => ViewModel.PersistSearchTextInWorkbook;
            set => SetPropertyValue(PersistSearchTextInWorkbook, value,
                                    v => ViewModel.PersistSearchTextInWorkbook = v);
        }
    }
}
