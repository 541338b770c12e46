using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Flags combine, for example Loaded | Dirty = 0x03 for an open workbook with unsaved edits;
    /// test states with bit masks, not equality.
    /// </summary>
    [ComVisible( true )]
    [Guid( "F772A49D-F8F5-4B1B-AFA5-56BCF7F126DE" )]
    [Flags]
    public enum WorkbookState
    {
        /// <summary>
        /// Represents a workbook that was already on the server, an existing
        /// in-memory workbook, or was loaded.
        /// </summary>
        Loaded          = 0x01,

        /// <summary>
        /// Represents a workbook that has been modified, but not saved.
        /// </summary>
        Dirty           = 0x02,

        /// <summary>
        /// Represents a newly created workbook.
        /// </summary>
        New             = 0x04,

        /// <summary>
        /// Represents a workbook that was cloned from another workbook.
        /// </summary>
        Cloned          = 0x08,

        /// <summary>
        /// Indicates a workbook has a model loaded in memory.
        /// </summary>
        ModelLoaded     = 0x10,

        /// <summary>
        /// Indicates that the workbook has been saved before.
        /// </summary>
        Saved           = 0x20,

        /// <summary>
        /// Indicates that a workbook is completely temporary.
        /// </summary>
        Temp            = 0x40,

        /// <summary>
        /// Indicates that a workbook is being closed.
        /// </summary>
        Closing         = 0x80,

        /// <summary>
        /// Indicates that a workbook is a preview.
        /// </summary>
        Preview         = 0x100,

        /// <summary>
        /// Indicates that the workbook has been opened and is fetching related
        /// session identifier's information into memory.
        /// </summary>
        SessionLoading  = 0x200,

        /// <summary>
        /// Indicates that the workbook has been opened and is currently in the
        /// process of being saved.
        /// </summary>
        Saving          = 0x0800
    }
}
