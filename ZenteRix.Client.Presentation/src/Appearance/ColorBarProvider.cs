using System;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.UserControls.VerticalColorBar;
using ApiResources = ZenteRix.Api.Properties.Resources;

namespace ZenteRix.Client.Presentation.Appearance
{
    /// <summary>
    /// <see cref="IColorBarProvider"/>: the program's colour bar is the default one (the displays' default colour bar name), a
    /// continuous bar from blue through cyan, green and yellow to red over values 0 to 100.
    /// </summary>
    public sealed class ColorBarProvider : IColorBarProvider
    {
        private readonly ColorBarModel defaultColorBar = new ColorBarModel(ApiResources.DefaultColorBarName, ColorBarType.Continuous,
            new List<ColorBarSegmentModel>
            {
                new ColorBarSegmentModel(0, new AtlasColor(0, 0, 255)),
                new ColorBarSegmentModel(25, new AtlasColor(0, 255, 255)),
                new ColorBarSegmentModel(50, new AtlasColor(0, 255, 0)),
                new ColorBarSegmentModel(75, new AtlasColor(255, 255, 0)),
                new ColorBarSegmentModel(100, new AtlasColor(255, 0, 0))
            });

        public ColorBarModel GetColorBarModel(string title)
        {
            return string.Equals(title, defaultColorBar.Title, StringComparison.Ordinal) ? defaultColorBar : null;
        }

        public IColorBarViewModel CreateColorBarViewModel(ColorBarModel colorBarModel)
        {
            return new ColorBarViewModel(colorBarModel);
        }
    }
}
