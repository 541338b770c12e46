/*
 * Turns an ExportingData payload and its format options into an in-memory stream for one
 * ExportFormatType, and reports its default sample mode.
 */
using System.IO;

using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Model;

using ZenteRix.Api;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface IExportFormatter
    {
        ExportingData Data { get; set; }
        IFormatOption FormatOption { get; set; }

        MemoryStream GetStream();

        SampleMode DefaultSampleMode { get; }
        ExportFormatType ExportFormatType { get; }
    }
}
