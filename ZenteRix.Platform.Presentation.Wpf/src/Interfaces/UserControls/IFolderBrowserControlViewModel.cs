using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls
{
    /// <summary>
    /// The folder browser's view model: its two roots (this computer, the network), the selected node, and the reading of a
    /// computer's shares or a folder's sub-folders into a node.
    /// </summary>
    public interface IFolderBrowserControlViewModel : INotifyPropertyChanged
    {
        IFolderTreeNodeViewModel ThisPcRoot { get; }

        IFolderTreeNodeViewModel NetworkRoot { get; }

        IFolderTreeNodeViewModel SelectedItem { get; set; }

        bool ShowNetworkMachines { get; set; }

        bool IsRenameEnabled { get; set; }

        /// <summary>
        /// The entries of the nodes' context menu, beside the browser's own.
        /// </summary>
        List<IContextMenuItemViewModel> ContextMenuItems { get; }

        /// <summary>
        /// Reads the shares of the computer node into its children.
        /// </summary>
        Task EnumerateShares(IFolderTreeNodeViewModel computerNode);

        /// <summary>
        /// Reads the sub-folders of the node's folder into its children.
        /// </summary>
        Task EnumerateFolders(IFolderTreeNodeViewModel folderNode);
    }
}
