using System.Collections.Generic;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Serialization;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// The workbook: its pages and page groups, tool windows, x axis mappings, layout and file.
    /// </summary>
    public sealed class Workbook : ModelBase, IWorkbook
    {
        public static readonly Workbook Empty = new Workbook();

        public string Identity { get; set; }

        public string Filename { get; set; }

        public string FilePath { get; set; }

        public WorkbookState State { get; set; }

        public bool IsLockedToCurrentAssociation { get; set; }

        public string SerializedLayout { get; set; }

        public List<Page> Pages { get; set; } = new List<Page>();

        /// <summary>
        /// The displays that belong to the workbook rather than to a page.
        /// </summary>
        public List<Display> Displays { get; set; } = new List<Display>();

        /// <summary>
        /// The values the parameters' properties have for the whole workbook, one model a parameter.
        /// </summary>
        public List<ParameterModel> Parameters { get; set; } = new List<ParameterModel>();

        /// <summary>
        /// The plug-ins' configurations saved with the workbook, by section name; null until a plug-in adds one.
        /// </summary>
        public SerializableDictionary<string, WorkbookSection> Sections { get; set; }

        public List<PageGroup> PageGroups { get; set; } = new List<PageGroup>();

        public List<ToolWindow> ToolWindows { get; set; } = new List<ToolWindow>();

        public List<CompositeSessionContainerModel> CompositeSessionContainerModels { get; set; } = new List<CompositeSessionContainerModel>();

        public List<XAxisMapping> XAxisMappings { get; set; } = new List<XAxisMapping>();

        public string GlobalXAxisMappingName { get; set; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; set; }
    }
}
