/*
 * Describes a selectable, named tree node that lists its child nodes and accepts new ones through
 * AddNode.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.ConfigurationManagement.Interfaces
{
    internal interface ISettingItemViewModel
    {
        bool IsSelected { get; set; }
        IList<ISettingItemViewModel> SettingItemsViewModels { get; }
        string SettingName { get; set; }
        void AddNode(ISettingItemViewModel node);
    }
}
