/*
 * Builds a fixed table of bitmap images once, in the constructor, and returns them by integer
 * index. Indexes run contiguously from 0 to 18. Any index outside that range gives null rather
 * than an exception.
 */
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZenteRix.Plugins.Dashboard.Viewer.Properties;

namespace ZenteRix.Plugins.Dashboard.Viewer.Services
{
    internal sealed class DashboardIconService : IDashboardIconService
    {
        private readonly IDictionary<int, BitmapImage> iconsByIndex;

        /// <summary>
        /// Set once, after the table is filled. Because the keys run contiguously from 0, the
        /// bounds check on this count is enough to guarantee the dictionary lookup succeeds.
        /// </summary>
        private int iconCount;

        public DashboardIconService()
        {
            iconsByIndex = new Dictionary<int, BitmapImage>();
            PopulateIconDetails();
        }

        /// <summary>
        /// Negative or too-large indexes return null, so a configured index of -1 yields no image.
        /// For example, index 18 returns the last image and 19 returns null.
        /// </summary>
        public BitmapImage GetIconForIndex(int index)
        {
            if (index >= iconCount || index < 0)
            {
                return null;
            }

            return iconsByIndex[index];
        }

        private BitmapImage GetIcon(string path)
        {
            return new BitmapImage(new Uri(path, UriKind.Relative));
        }

        /// <summary>
        /// The number each image is stored under is what GetIconForIndex callers rely on, so
        /// reordering these assignments changes which image any existing index shows.
        /// </summary>
        private void PopulateIconDetails()
        {
            // Delta
            iconsByIndex[0] = GetIcon(Resources.IconArrowDownGreen);
            iconsByIndex[1] = GetIcon(Resources.IconArrowDownRed);
            iconsByIndex[2] = GetIcon(Resources.IconArrowDownGrey);
            iconsByIndex[3] = GetIcon(Resources.IconUpGreen);
            iconsByIndex[4] = GetIcon(Resources.IconUpRed);

            // Error
            iconsByIndex[5] = GetIcon(Resources.IconError);
            iconsByIndex[6] = GetIcon(Resources.IconErrorRed);
            iconsByIndex[7] = GetIcon(Resources.IconExclamation);

            // Range
            iconsByIndex[8] = GetIcon(Resources.IconAccept);

            // Misc
            iconsByIndex[9] = GetIcon(Resources.IconConstant);
            iconsByIndex[10] = GetIcon(Resources.IconTransparent);

            // Run Monitor
            iconsByIndex[11] = GetIcon(Resources.IconStatusRed);
            iconsByIndex[12] = GetIcon(Resources.IconStatusAmber);
            iconsByIndex[13] = GetIcon(Resources.IconStatusGreen);
            iconsByIndex[14] = GetIcon(Resources.IconStatusGrey);
            iconsByIndex[15] = GetIcon(Resources.IconStatusBlue);
            iconsByIndex[16] = GetIcon(Resources.IconStatusGreenClock);
            iconsByIndex[17] = GetIcon(Resources.IconStatusAmberRed);
            iconsByIndex[18] = GetIcon(Resources.IconStatusAmberClock);

            iconCount = iconsByIndex.Count;
        }
    }
}
