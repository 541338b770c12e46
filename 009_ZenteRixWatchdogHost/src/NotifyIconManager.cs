/*
 * Puts an icon in the system tray whose context menu is rebuilt from the given entries each time
 * it opens, so names and enabled state are read at that moment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenteRix.WatchdogHost.Properties;
using Icon = System.Drawing.Icon;

namespace ZenteRix.WatchdogHost
{
	internal sealed class NotifyIconManager : IDisposable
	{
		private readonly IReadOnlyCollection<MenuEntry> menuEntries;
		private readonly ContextMenuStrip contextMenu = new ContextMenuStrip();
		private readonly NotifyIcon notifyIcon = new NotifyIcon();

		public NotifyIconManager(IReadOnlyCollection<MenuEntry> menuEntries, Action onDoubleClick)
		{
			this.menuEntries = menuEntries;
			contextMenu.Opening += OnContextMenu;
			notifyIcon.Icon = Resources.Atlas10;
			notifyIcon.DoubleClick += (_, __) => onDoubleClick?.Invoke();
			notifyIcon.ContextMenuStrip = contextMenu;
		}

		public void Hide()
		{
			notifyIcon.Visible = false;
		}

		public void Show()
		{
			notifyIcon.Visible = true;
		}

		public void ShowInfoBalloonTip(int duration, string title, string text)
		{
			notifyIcon.ShowBalloonTip(duration, title, text, ToolTipIcon.Info);
		}

		/// <summary>
		/// The icon is disposed as well as hidden, so it does not stay behind in the tray.
		/// </summary>
		public void Dispose()
		{
			contextMenu.Dispose();
			notifyIcon.Dispose();
		}

		private void OnContextMenu(object sender, EventArgs e)
		{
			// Disabled entries are left out rather than greyed. An entry with no GetIsEnabled
			// counts as enabled.
			var items = menuEntries.Select(entry => (entry.GetIsEnabled?.Invoke() ?? true)
				? new ToolStripMenuItem(entry.GetName(), null, (_, __) => entry.OnClick?.Invoke())
				: null)
				.Where(item => item != null)
				.ToArray();
			contextMenu.Items.Clear();
			contextMenu.Items.AddRange(items);
			// When no entries are enabled, the Opening event is cancelled so that an empty menu
			// never appears.
			if (e is System.ComponentModel.CancelEventArgs cancelArgs) cancelArgs.Cancel = items.Length == 0;
		}

		public struct MenuEntry
		{
			public Func<string> GetName;
			public Action OnClick;
			public Func<bool> GetIsEnabled;

			/// <summary>
			/// The getIsEnabled parameter can be omitted, which makes the entry always shown.
			/// </summary>
			public MenuEntry(Func<string> getName, Action onClick, Func<bool> getIsEnabled = null)
			{
				GetName = getName;
				OnClick = onClick;
				GetIsEnabled = getIsEnabled;
			}
		}
	}
}
