using System;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Signals
{
    public sealed class OpenWorkbookDetails
    {
        /// <summary>
        /// Only the filename is required. The defaults are no callback, the save prompt kept, and
        /// not a replacement.
        /// </summary>
        public OpenWorkbookDetails(string filename, Action<Workbook> callback = null, bool skipPromptToSave = false,
            bool isReplaceWorkbook = false)
        {
            Filename = filename;
            Callback = callback;
            SkipPromptToSave = skipPromptToSave;
            IsReplaceWorkbook = isReplaceWorkbook;
        }

        public string Filename { get; }

        /// <summary>
        /// Called with the opened workbook.
        /// </summary>
        public Action<Workbook> Callback { get; }

        public bool SkipPromptToSave { get; }

        public bool IsReplaceWorkbook { get; }
    }
}
