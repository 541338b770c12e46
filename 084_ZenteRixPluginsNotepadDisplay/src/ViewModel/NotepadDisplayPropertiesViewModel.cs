/*
 * Presents the notepad display's settings in a property grid, with each property reading and
 * writing a view model inherited from the base class. Attributes give each displayed property a
 * localized name, category and description, plus a colour editor where needed and an order value.
 * SortComparer ranks the General category before Appearance. BackgroundColor goes through
 * DisplayViewModel and the rest through ViewModel. Setters either delegate to SetPropertyValue or
 * use an inline guard that skips unchanged values and unselected displays before writing and
 * raising PropertyChanged.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.NotepadDisplay.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenteRix.Plugins.NotepadDisplay.ViewModel
{
	internal sealed class NotepadDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<INotepadDisplayViewModel>, INotepadDisplayPropertiesViewModel, IConfigurationSortComparer
	{
		/// <summary>
		/// Ranks each category by its localized name for OrderedCategorySortComparer: General is 0
		/// and Appearance is 1. Because the field is static, the names are read from resources
		/// once, when the type is first initialised. The indexer initializer overwrites rather than
		/// throws, so if both resources gave the same text, only rank 1 would remain.
		/// </summary>
		private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
		{
			[Properties.Resources.DisplayPropertyCategoryGeneral] = 0,
			[Properties.Resources.DisplayPropertyCategoryAppearance] = 1
		};

		/// <summary>
		/// The only property in the General category. Its getter reads DisplayViewModel and
		/// converts the stored colour to a media Color, and its setter converts back with
		/// ToAtlasColor.
		/// </summary>
		[LocalizedDisplayName(nameof(Properties.Resources.DisplayPropertyBackgroundColorName), typeof(Properties.Resources))]
		[LocalizedCategory(nameof(Properties.Resources.DisplayPropertyCategoryGeneral), typeof(Properties.Resources))]
		[LocalizedDescription(nameof(Properties.Resources.DisplayPropertyBackgroundColorDescription), typeof(Properties.Resources))]
		[Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
		[Display(Order = 2)]
		public Color BackgroundColor
		{
			get => DisplayViewModel.BackgroundColor.ToMediaColor();
			set => SetPropertyValue(BackgroundColor, value, v => { DisplayViewModel.BackgroundColor = v.ToAtlasColor(); }, nameof(this.BackgroundColor));
		}

		/// <summary>
		/// Browsable(false) keeps this IConfigurationSortComparer member out of the grid's property
		/// list.
		/// </summary>
		[Browsable(false)]
		public ISortComparer SortComparer { get; }

		public NotepadDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus)
			: base(displayPropertyService, workbookService, signalBus)
		{
			// Each instance wraps the shared static category ranks.
			this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
		}

		[LocalizedCategory(nameof(Properties.Resources.DisplayPropertyCategoryAppearance), typeof(Properties.Resources))]
		[LocalizedDisplayName(nameof(Properties.Resources.DisplayPropertyTextFontFamilyName), typeof(Properties.Resources))]
		[LocalizedDescription(nameof(Properties.Resources.DisplayPropertyTextFontFamilyDescription), typeof(Properties.Resources))]
		[Display(Order = 0)]
		public FontFamily TextFontFamily
		{
			get => this.ViewModel.TextFontFamily;
			set
			{
				// Unchanged values, and writes while ViewModel.IsSelected is false, return early
				// without notifying. Choosing a font for an unselected display is therefore
				// dropped, and the getter still returns the old font.
				if (this.TextFontFamily == value || !this.ViewModel.IsSelected)
				{
					return;
				}

				this.ViewModel.TextFontFamily = value;
				this.NotifyPropertyChanged(nameof(this.TextFontFamily));
			}
		}

		[LocalizedCategory(nameof(Properties.Resources.DisplayPropertyCategoryAppearance), typeof(Properties.Resources))]
		[LocalizedDisplayName(nameof(Properties.Resources.DisplayPropertyTextFontSizeName), typeof(Properties.Resources))]
		[LocalizedDescription(nameof(Properties.Resources.DisplayPropertyTextFontSizeDescription), typeof(Properties.Resources))]
		[Display(Order = 1)]
		public int TextFontSize
		{
			get => this.ViewModel.TextFontSize;
			set
			{
				// Same early return as TextFontFamily for equal or unselected writes.
				if (this.TextFontSize == value || !this.ViewModel.IsSelected)
				{
					return;
				}

				this.ViewModel.TextFontSize = value;
				this.NotifyPropertyChanged(nameof(this.TextFontSize));
			}
		}

		[LocalizedDisplayName(nameof(Properties.Resources.DisplayPropertyTextColourName), typeof(Properties.Resources))]
		[LocalizedCategory(nameof(Properties.Resources.DisplayPropertyCategoryAppearance), typeof(Properties.Resources))]
		[LocalizedDescription(nameof(Properties.Resources.DisplayPropertyTextColourDescription), typeof(Properties.Resources))]
		[Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
		[Display(Order = 2)]
		public Color TextColor
		{
			// ViewModel keeps the colour as a string. A parse result that is not a Color falls
			// back to default(Color), whose channels are all zero, which makes it fully
			// transparent.
			get => ColorConverter.ConvertFromString(this.ViewModel.TextColor) as Color? ?? default;
			// The setter writes the string produced by ConvertToString, the form this getter
			// parses.
			set => SetPropertyValue(this.TextColor, value, v => { this.ViewModel.TextColor = v.ConvertToString(); }, nameof(this.TextColor));
		}

		[LocalizedDisplayName(nameof(Properties.Resources.DisplayPropertyTextboxHorizontalAlignmentName), typeof(Properties.Resources))]
		[LocalizedCategory(nameof(Properties.Resources.DisplayPropertyCategoryAppearance), typeof(Properties.Resources))]
		[LocalizedDescription(nameof(Properties.Resources.DisplayPropertyTextboxHorizontalAlignmentDescription), typeof(Properties.Resources))]
		[Display(Order = 3)]
		public HorizontalAlignment TextBoxHorizontalAlignment
		{
			get => this.ViewModel.TextBoxHorizontalAlignment;
			// Alignment values need no conversion and pass straight to ViewModel.
			set => SetPropertyValue(this.TextBoxHorizontalAlignment, value, v => { this.ViewModel.TextBoxHorizontalAlignment = v; }, nameof(this.TextBoxHorizontalAlignment));
		}

		[LocalizedDisplayName(nameof(Properties.Resources.DisplayPropertyTextboxVerticalAlignmentName), typeof(Properties.Resources))]
		[LocalizedCategory(nameof(Properties.Resources.DisplayPropertyCategoryAppearance), typeof(Properties.Resources))]
		[LocalizedDescription(nameof(Properties.Resources.DisplayPropertyTextboxVerticalAlignmentDescription), typeof(Properties.Resources))]
		[Display(Order = 4)]
		public VerticalAlignment TextBoxVerticalAlignment
		{
			get => this.ViewModel.TextBoxVerticalAlignment;
			set => SetPropertyValue(this.TextBoxVerticalAlignment, value, v => { this.ViewModel.TextBoxVerticalAlignment = v; }, nameof(this.TextBoxVerticalAlignment));
		}

		[LocalizedDisplayName(nameof(Properties.Resources.DisplayPropertyTextBoxPaddingName), typeof(Properties.Resources))]
		[LocalizedCategory(nameof(Properties.Resources.DisplayPropertyCategoryAppearance), typeof(Properties.Resources))]
		[LocalizedDescription(nameof(Properties.Resources.DisplayPropertyTextBoxPaddingDescription), typeof(Properties.Resources))]
		[Display(Order = 5)]
		[SuppressMessage("csharpsquid", "S2365: The object type TextBoxPadding does not conform to conditions of a Property", Justification = "False positive. TextBoxPadding is a property.")]
		public Thickness TextBoxPadding
		{
			get => this.ViewModel.TextBoxPadding;
			set
			{
				// Validation happens before the comparison, so the equality check and the stored
				// padding both use the validated thickness. A write that validates to the current
				// padding is dropped like any unchanged value.
				Thickness validatedValue = value.ValidatePositiveOnlyThickness();
				if (this.TextBoxPadding == validatedValue || !this.ViewModel.IsSelected)
				{
					return;
				}

				// The validated thickness, not the raw input, reaches the view model.
				this.ViewModel.TextBoxPadding = validatedValue;
				this.NotifyPropertyChanged(nameof(this.TextBoxPadding));
			}
		}
	}
}
