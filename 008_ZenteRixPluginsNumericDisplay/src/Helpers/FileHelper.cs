using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using System;
using System.IO;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{

    /// <summary>
    /// Builds snapshot file paths in the documents folder, where no file of that name exists yet.
    /// </summary>
    class FileHelper
    {
        internal const string DefaultSnapshotFolderPath = "\\DorroTor Applied Technologies\\ATLAS 10\\Snapshots";
        internal const string DefaultDataFileExtension = ".txt";
        internal const string DefaultImageFileExtension = ".png";

        /// <summary>
        /// Can be used to generate a filename given the display name
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="displayName"></param>
        /// <param name="folderPathToSave"></param>
        /// <param name="generationTypeName"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        internal static string GenerateFileName(ILogger logger, ISignalBus signalBus, string displayName, string folderPathToSave, string extension, string generationTypeName)
        {
            // Initialise the directoryPath
            string directoryPath = null;

            // Get the documents directory
            try
            {
                // folderPathToSave must start with a backslash, since it is appended straight to
                // the documents path.
                directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + folderPathToSave;
            }
            catch (Exception ex)
            {
                var message = "Numeric Display : Error Generating " + generationTypeName + " Path";
                LogMessageAndUpdateStatusBar(logger, signalBus, message, true, ex.Message);
                return null;
            }

            // Create the 'Snapshots' directory if it does not already exist
            try
            {
                // Does nothing if the folder already exists, so repeat snapshots reuse it.
                Directory.CreateDirectory(directoryPath);
            }
            catch (Exception ex)
            {
                var message = "Numeric Display : Error Generating " + generationTypeName + " Folder";
                LogMessageAndUpdateStatusBar(logger, signalBus, message, true, ex.Message);
                return null;
            }

            // displayName is used as the file name unchanged, so characters that are invalid in a
            // path fail the check below and lead to a null return.
            string fileName = displayName;
            int fileIndex = 1;
            // Once the plain name is taken, this flag skips the plain check, and each pass then
            // tries the next numbered name.
            bool noIndividualException = false;
            while (true)
            {
                // Check if the snapshot file doesn't exist already
                if (!noIndividualException)
                {
                    try
                    {
                        var filePath = directoryPath + "\\" + fileName + extension;
                        if (File.Exists(filePath))
                        {
                            noIndividualException = true;
                            continue;
                        }
                        else
                        {
                            return filePath;
                        }
                    }
                    catch (Exception ex)
                    {
                        var exceptionMessage = "Numeric Display : Error Checking Initial " + generationTypeName + " FileName";
                        LogMessageAndUpdateStatusBar(logger, signalBus, exceptionMessage, true, ex.Message);
                        return null;
                    }
                }

                try
                {
                    // Numbered names follow the plain one: "Display.txt", then "Display (1).txt",
                    // "Display (2).txt" and so on, first free name returned.
                    var filePath = directoryPath + "\\" + fileName + " (" + fileIndex.ToString() + ")" + extension;
                    // If Snapshot file already exists, then iterate to check if the next sequential file exists until we get to a sequential 
                    //  file that doesn't already exist
                    if (File.Exists(filePath))
                    {
                        // The loop ends only when a free name is found or an exception is thrown;
                        // it has no upper bound.
                        fileIndex++;
                        continue;
                    }
                    else
                    {
                        return filePath;
                    }
                }
                catch (Exception ex)
                {
                    var exceptionMessage = "Numeric Display : Error Generating " + generationTypeName + " FileName";
                    LogMessageAndUpdateStatusBar(logger, signalBus, exceptionMessage, true, ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// log to File and update the status bar.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isError"></param>
        /// <param name="exceptionMessage"></param>
        private static void LogMessageAndUpdateStatusBar(ILogger logger, ISignalBus signalBus, string message, bool isError, string exceptionMessage)
        {
            if (!isError)
            {
                logger.Information(message);
                signalBus.SendStatusMessage(message);
            }
            else
            {
                logger.Error(message + ", Exception : " + exceptionMessage);
                signalBus.SendStatusMessage(message, Api.Status.StatusMessageState.Error);
            }
        }
    }
}
