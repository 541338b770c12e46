/*
 * Property-grid model for a video display that exposes its background colour and stack orientation
 * and sorts grid categories in a fixed order. BackgroundColor converts between the display view
 * model's colour type and a WPF Color in both directions. StackOrientation passes straight through
 * to ViewModel. Both setters call the base SetPropertyValue with the current value read from the
 * getter, the new value and an action that writes it back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.VideoDisplay.Helpers;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.VideoDisplay.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.VideoDisplay.Properties;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

using Resources = ZenteRix.Plugins.VideoDisplay.Properties.Resources;

namespace ZenteRix.Plugins.VideoDisplay.ViewModel
{
	internal sealed class VideoDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<IVideoDisplayViewModel>
	{
		#region Fields
		/// <summary>
		/// Ranks categories so that General sorts before Data. The keys are resource strings
		/// resolved at type initialisation, so matching uses the localised text, and two resources
		/// with the same text would make Add throw.
		/// </summary>
		private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
		{
			{ Resources.DisplayPropertyCategoryGeneral, 0 },
			{ Resources.DisplayPropertyCategoryData, 1 }
		};
		#endregion
		#region Public Properties
		[LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
		[LocalizedDisplayName(nameof(Resources.DisplayPropertyBackgroundColorName), typeof(Resources))]
		[LocalizedDescription(nameof(Resources.DisplayPropertyBackgroundColorDescription), typeof(Resources))]
		[Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
		[Display(Order = 2)]
		public Color BackgroundColor
		{
			// Read from the display view model on every access, so the grid always shows the
			// stored colour.
			get => this.DisplayViewModel.BackgroundColor.ToMediaColor();

			// The new value goes back through ToAtlasColor, so the display view model only ever
			// stores its own colour type.
			set => this.SetPropertyValue(this.BackgroundColor, value, v => this.DisplayViewModel.BackgroundColor = v.ToAtlasColor());
		}

		/// <summary>
		/// Hidden from the grid because it only steers category ordering.
		/// </summary>
		[Browsable(false)]
		public ISortComparer SortComparer { get; }

		[LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
		[LocalizedDisplayName(nameof(Resources.DisplayPropertyStackOrientationColorName), typeof(Resources))]
		[LocalizedDescription(nameof(Resources.DisplayPropertyStackOrientationDescription), typeof(Resources))]
		[Display(Order = 3)]
		public StackOrientation StackOrientation
		{
			get => this.ViewModel.StackOrientation;

			set => this.SetPropertyValue(this.StackOrientation, value, v => this.ViewModel.StackOrientation = v);
		}
		#endregion

		#region Constructor
		public VideoDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus) : base(displayPropertyService, workbookService, signalBus)
		{
			// The comparer is built from the static category ranking, so every instance sorts
			// categories the same way.
			SortComparer = new OrderedCategorySortComparer(OrderedCategories);
		}
		#endregion
	}
}
