/*
 * COM-visible workbook description: file name, path, title, lock flag and state flags.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "EC672A84-1546-4A47-9E0F-436A9BDD1D6B" )]
    public interface IWorkbook
    {
        string Filename
        {
            get;
            set;
        }

        bool IsLockedToCurrentAssociation
        {
            get;
            set;
        }

        string Path
        {
            get;
            set;
        }

        /// <summary>
        /// WorkbookState is a flags enum, so several states can be set at once; for example, Loaded
        /// | Dirty is 0x03.
        /// </summary>
        WorkbookState State
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }
    }
}
