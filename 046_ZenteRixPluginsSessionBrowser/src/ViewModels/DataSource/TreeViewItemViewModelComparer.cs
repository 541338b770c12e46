/*
 * Orders tree items by Name using an ordinal, case-insensitive comparison, so "data" and "Data"
 * compare as equal and the order does not depend on culture.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal class TreeViewItemViewModelComparer : IComparer<ITreeViewItemViewModel>
    {
        public int Compare(ITreeViewItemViewModel viewModel1, ITreeViewItemViewModel viewModel2)
        {
            return String.Compare(viewModel1.Name, viewModel2.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
