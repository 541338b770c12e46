using ZenteRix.Api.Model;

namespace ZenteRix.Api.Signals
{
    public sealed class SaveWorkbookPayload
    {
        /// <summary>
        /// The workbook, the save-as choice and the path are stored as given, unchecked.
        /// </summary>
        public SaveWorkbookPayload(Workbook workbook, bool isSaveAs, string filePath)
        {
            Workbook = workbook;
            IsSaveAs = isSaveAs;
            FilePath = filePath;
        }

        public Workbook Workbook { get; }

        public bool IsSaveAs { get; }

        public string FilePath { get; }
    }
}
