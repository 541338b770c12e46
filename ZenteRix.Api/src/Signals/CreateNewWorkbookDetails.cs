using ZenteRix.Api.Model;

namespace ZenteRix.Api.Signals
{
    public sealed class CreateNewWorkbookDetails
    {
        /// <summary>
        /// skipPromptToSave defaults to false, so the prompt is not skipped unless the caller asks.
        /// </summary>
        public CreateNewWorkbookDetails(Workbook workbook, bool skipPromptToSave = false)
        {
            Workbook = workbook;
            SkipPromptToSave = skipPromptToSave;
        }

        /// <summary>
        /// The workbook being replaced.
        /// </summary>
        public Workbook Workbook { get; }

        public bool SkipPromptToSave { get; }
    }
}
