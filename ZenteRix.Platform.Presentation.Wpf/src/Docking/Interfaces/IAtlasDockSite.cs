using System;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Docking;

namespace ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces
{
    /// <summary>
    /// A dock site of the workbook's layout, known by its serialisation id; nested dock sites (pages,
    /// displays) are linked to it.
    /// </summary>
    public interface IAtlasDockSite
    {
        event EventHandler SerializationIdChanged;

        string SerializationId { get; set; }

        IList<DocumentWindow> Documents { get; }

        IList<ToolWindow> ToolWindows { get; }

        void LinkDockSite(IAtlasDockSite atlasDockSite);

        void UnlinkDockSite(IAtlasDockSite atlasDockSite);
    }
}
