using System.ComponentModel;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Grid column with flags that mark its special role.
    /// </summary>
    internal interface ISessionBrowserColumnItem : IColumnItem, INotifyPropertyChanged
    {
        /// <summary>
        /// At most one column is expected to carry each of these roles.
        /// </summary>
        bool IsIdentifierColumn { get; set; }

        /// <summary>
        /// A locked column always stays in the grid; only unlocked ones are offered as filter columns.
        /// </summary>
        bool IsLocked { get; set; }

        bool IsOverlayModeColumn { get; set; }

        bool IsPrimaryColumn { get; set; }

        bool IsRecorderColumn { get; set; }
    }
}
