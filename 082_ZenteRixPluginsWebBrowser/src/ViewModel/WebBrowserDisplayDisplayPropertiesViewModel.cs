/*
 * Exposes four settings of a web browser display to the host's property grid, reading and writing
 * them straight through to the display's view model, which the base class supplies as
 * DisplayViewModel. Each setter ignores a value equal to the current one, as well as any change
 * made while the display is not selected. Otherwise it writes the value through and raises a
 * change notification. Categories are ordered by a comparer built from a fixed table.
 */
namespace ZenteRix.Plugins.WebBrowser.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Api.Presentation.Workbooks;
    using ZenteRix.Platform.Presentation.Wpf;
    using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
    using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
    using ZenteRix.Plugins.WebBrowser.Interfaces;
    using ZenteRix.Plugins.WebBrowser.Properties;

    internal sealed class WebBrowserDisplayDisplayPropertiesViewModel : DisplayPropertiesViewModelBase, IWebBrowserDisplayPropertiesViewModel
    {
        /// <summary>
        /// Ranks category names for the sort comparer; only the General category is listed, with
        /// rank 0.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            { Resources.DisplayPropertyCategoryGeneral, 0 }
        };

        public WebBrowserDisplayDisplayPropertiesViewModel(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService,
            ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// Browsable(false) keeps the comparer itself out of the grid's editable properties.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        /// <summary>
        /// Cast on every access: a DisplayViewModel that is not an IWebBrowserViewModel throws
        /// InvalidCastException, and a null one makes the member access that follows throw.
        /// </summary>
        private IWebBrowserViewModel ViewModel => (IWebBrowserViewModel)this.DisplayViewModel;

        [LocalizedCategory("DisplayPropertyCategoryBrowser", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDefaultUrlName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDefaultUrlDescription", typeof(Resources))]
        public string DefaultUrl
        {
            get => this.ViewModel.DefaultUrl;
            set
            {
                if (this.DefaultUrl == value || !this.ViewModel.IsSelected)
                {
                    return;
                }

                this.ViewModel.DefaultUrl = value;
                this.NotifyPropertyChanged(nameof(this.DefaultUrl));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryBrowser", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyHeaderBarVisibleName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyHeaderBarVisibleDescription", typeof(Resources))]
        public bool HeaderBarVisible
        {
            get => this.ViewModel.HeaderBarVisible;
            set
            {
                if (this.HeaderBarVisible == value || !this.ViewModel.IsSelected)
                {
                    return;
                }

                this.ViewModel.HeaderBarVisible = value;
                this.NotifyPropertyChanged(nameof(this.HeaderBarVisible));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryBrowser", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyOpenLastVisitedName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyOpenLastVisitedDescription", typeof(Resources))]
        public bool OpenLastVisitedUrlOnStartup
        {
            get => this.ViewModel.OpenLastVisitedUrlOnStartup;
            set
            {
                // The view reads this flag when its data context is set, to choose between
                // LastVisitedUrl and DefaultUrl.
                if (this.OpenLastVisitedUrlOnStartup == value || !this.ViewModel.IsSelected)
                {
                    return;
                }

                this.ViewModel.OpenLastVisitedUrlOnStartup = value;
                this.NotifyPropertyChanged(nameof(this.OpenLastVisitedUrlOnStartup));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryBrowser", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertySurpressScriptErrorsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertySurpressScriptErrorsDescription", typeof(Resources))]
        public bool SuppressScriptErrors
        {
            get => this.ViewModel.SuppressScriptErrors;
            set
            {
                // The view reads this flag after each completed navigation and, while it is true,
                // puts the browser into silent mode.
                if (this.SuppressScriptErrors == value || !this.ViewModel.IsSelected)
                {
                    return;
                }

                this.ViewModel.SuppressScriptErrors = value;
                this.NotifyPropertyChanged(nameof(this.SuppressScriptErrors));
            }
        }
    }
}
