using System.Diagnostics;
using System.IO;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// The program's help file: set once at start-up and opened by the shell (the compiled help viewer)
    /// when the user asks for help; nothing opens when the file is not there.
    /// </summary>
    public static class HelpProvider
    {
        private static string helpFilePath;

        public static void Initialise(string helpFile)
        {
            helpFilePath = helpFile;
        }

        public static void ShowHelpTableOfContents()
        {
            if (string.IsNullOrEmpty(helpFilePath) || !File.Exists(helpFilePath))
            {
                return;
            }

            Process.Start(new ProcessStartInfo(helpFilePath) { UseShellExecute = true });
        }
    }
}
