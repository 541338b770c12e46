/*
 * COM-visible data contract describing a workbook by title, file name, path, state and whether it
 * is locked to its current association. It is exposed to COM only through IWorkbook.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IWorkbook))]
    [Guid("F9ED0907-2BCA-4761-99CF-A02E4849B64E")]
    [ProgId("ATLAS10.Models.Workbook")]
    [DataContract]
    public sealed class Workbook : ModelBase, IWorkbook
    {
        /// <summary>
        /// Shared instance whose strings are null, since none of them has an initializer, and whose
        /// flag is false.
        /// </summary>
        public static readonly Workbook Empty = new Workbook();

        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public bool IsLockedToCurrentAssociation { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public WorkbookState State { get; set; }

        [DataMember]
        public string Title { get; set; }
    }
}
