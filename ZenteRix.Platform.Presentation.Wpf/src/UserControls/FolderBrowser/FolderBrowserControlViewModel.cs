using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// <see cref="IFolderBrowserControlViewModel"/>: "This PC" holds the drives that are ready, "Network" the computers
    /// added to it; a computer's disk shares (as Windows lists them) and a folder's sub-folders are read into its node
    /// when asked.
    /// </summary>
    public sealed class FolderBrowserControlViewModel : BindableBase, IFolderBrowserControlViewModel
    {
        private IFolderTreeNodeViewModel selectedItem;
        private bool showNetworkMachines;
        private bool isRenameEnabled;

        public FolderBrowserControlViewModel()
        {
            // The roots have an empty path, and their children are filled here, not read from
            // disk.
            ThisPcRoot = new FolderTreeNodeViewModel("This PC", string.Empty, FolderType.Empty);
            // Only drives ready at construction are listed. An empty optical drive, or a drive
            // attached later, does not appear.
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady))
            {
                ThisPcRoot.Children.Add(new FolderTreeNodeViewModel(drive.Name, drive.RootDirectory.FullName, FolderType.LocalDrive));
            }

            NetworkRoot = new FolderTreeNodeViewModel("Network", string.Empty, FolderType.Empty);
        }

        public IFolderTreeNodeViewModel ThisPcRoot { get; }

        public IFolderTreeNodeViewModel NetworkRoot { get; }

        /// <summary>
        /// The roots the tree shows: the network's only while network machines are shown.
        /// </summary>
        public IReadOnlyList<IFolderTreeNodeViewModel> Roots => ShowNetworkMachines ? new[] { ThisPcRoot, NetworkRoot } : new[] { ThisPcRoot };

        public IFolderTreeNodeViewModel SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value);
        }

        public bool ShowNetworkMachines
        {
            get => showNetworkMachines;
            // Roots is notified as well so the tree picks up the added or removed network root.
            set => SetProperty(ref showNetworkMachines, value, () => OnPropertyChanged(nameof(Roots)));
        }

        public bool IsRenameEnabled
        {
            get => isRenameEnabled;
            set => SetProperty(ref isRenameEnabled, value);
        }

        public List<IContextMenuItemViewModel> ContextMenuItems { get; } = new List<IContextMenuItemViewModel>();

        public async Task EnumerateShares(IFolderTreeNodeViewModel computerNode)
        {
            // The shares are read on a pool thread and appended after the await. Nothing is
            // cleared, so a node must be enumerated only once.
            foreach (var share in await Task.Run(() => ReadShares(computerNode.Path)))
            {
                computerNode.Children.Add(new FolderTreeNodeViewModel(share, share, FolderType.NetworkFileShare));
            }
        }

        public async Task EnumerateFolders(IFolderTreeNodeViewModel folderNode)
        {
            foreach (var folder in await Task.Run(() => ReadFolders(folderNode.Path)))
            {
                // Path.GetFileName gives the last segment as the node's text, for example "Data"
                // for "C:\Data".
                folderNode.Children.Add(new FolderTreeNodeViewModel(Path.GetFileName(folder), folder, FolderType.Folder));
            }
        }

        /// <summary>
        /// The folder's sub-folders by name; none when it cannot be read.
        /// </summary>
        private static List<string> ReadFolders(string path)
        {
            try
            {
                // Ordinal case-insensitive order, so the sort does not depend on the current
                // culture.
                return Directory.GetDirectories(path).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// The paths (\\server\share) of the computer's disk shares, leaving out the special ones (C$, ADMIN$); none when
        /// the computer does not answer.
        /// </summary>
        private static List<string> ReadShares(string computerPath)
        {
            var shares = new List<string>();
            var resumeHandle = 0;
            // Level 1 asks for SHARE_INFO_1, and -1 (MAX_PREFERRED_LENGTH) asks for every entry in
            // one buffer, so resumeHandle is never looped on. Any non-zero status yields an empty
            // list.
            if (NetShareEnum(computerPath, 1, out var buffer, -1, out var entriesRead, out _, ref resumeHandle) != 0)
            {
                return shares;
            }

            try
            {
                // The entries lie back to back, each the marshalled size of ShareInfo1.
                var size = Marshal.SizeOf<ShareInfo1>();
                for (var i = 0; i < entriesRead; i++)
                {
                    // PtrToStructure copies the strings into managed ones, so nothing refers to
                    // the buffer once it is freed.
                    var share = Marshal.PtrToStructure<ShareInfo1>(buffer + i * size);
                    // The type must be exactly 0 (STYPE_DISKTREE). Special shares carry the
                    // STYPE_SPECIAL bit and fail the test, as do printer and IPC shares.
                    if (share.Type == DiskShareType)
                    {
                        // A trailing backslash is trimmed first, so "\\server\" and "data" give
                        // "\\server\data".
                        shares.Add(computerPath.TrimEnd('\\') + "\\" + share.Name);
                    }
                }
            }
            finally
            {
                NetApiBufferFree(buffer);
            }

            return shares;
        }

        private const uint DiskShareType = 0;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetShareEnum(string serverName, int level, out IntPtr buffer, int preferredMaximumLength,
            out int entriesRead, out int totalEntries, ref int resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// SHARE_INFO_1 of netapi32.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShareInfo1
        {
            /// <summary>
            /// The field order and types must match SHARE_INFO_1 (shi1_netname, shi1_type,
            /// shi1_remark), and CharSet.Unicode reads the wide strings.
            /// </summary>
            public string Name;
            public uint Type;
            public string Remark;
        }
    }
}
