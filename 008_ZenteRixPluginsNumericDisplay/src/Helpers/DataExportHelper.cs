/*
 * Writes a snapshot of the display's current parameter values to a comma separated text file and
 * reports the outcome. GenerateSnapshotToFile asks FileHelper for a free file path, and
 * GenerateFile then writes one header line followed by one line per display item. Success and
 * failure both end in LogMessageAndUpdateStatusBar, which sends the same text to the logger and to
 * the signal bus as a status message. The logger and signal bus given to the constructor are the
 * only state, and all three steps share them.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.NumericDisplay.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{
    class DataExportHelper : IDataExportHelper
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public DataExportHelper(ILogger logger, ISignalBus signalBus)
        {
            this.logger = logger;
            this.signalBus = signalBus;
        }

        /// <summary>
        /// Generate a Snapshot to File
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="displayItems"></param>
        public void GenerateSnapshotToFile(string displayName, Dictionary<Guid, StructHelper.ParameterDisplayItem> displayItems)
        {
            var savePath = FileHelper.GenerateFileName(logger, signalBus, displayName, FileHelper.DefaultSnapshotFolderPath, FileHelper.DefaultDataFileExtension, "Snapshot to Data");
            // GenerateFileName has already logged and reported its own failure when it returns
            // null, so nothing more is done here and no file is written.
            if (savePath == null) return;

            GenerateFile(savePath, displayItems);
        }

        /// <summary>
        /// Helper function to export the current parameter values in a comma separated file format 
        /// </summary>
        /// <param name="filePath">File path to generate the text file</param>
        /// <param name="displayItems">ParameterDisplayItem</param>
        private void GenerateFile(string filePath, Dictionary<Guid, StructHelper.ParameterDisplayItem> displayItems)
        {
            try
            {
                using (var sw = new StreamWriter(filePath))
                {
                    sw.WriteLine("Name,Value,Units");
                    // Rows come out in the enumeration order of the dictionary's Values, and the
                    // Guid keys are not written.
                    foreach(var displayItem in displayItems.Values)
                    {
                        sw.WriteLine(displayItem.DisplayName + "," + displayItem.FormattedValue + "," + displayItem.DisplayUnits);
                    }
                }
                // This runs only after the using block has closed the writer, so the file is
                // flushed and released before success is reported. Any exception from opening or
                // writing skips it and goes to the catch below.
                var successMessage = "Numeric Display: Created new Snapshot file : " + filePath;
                LogMessageAndUpdateStatusBar(successMessage, false, null);
            }
            catch (Exception ex)
            {
                var message = "Numeric Display: Error Generating Snapshot File : " + filePath;
                LogMessageAndUpdateStatusBar(message, true, ex.Message);
            }
        }

        /// <summary>
        /// log to File and update the status bar.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isError"></param>
        /// <param name="exceptionMessage"></param>
        private void LogMessageAndUpdateStatusBar(string message, bool isError, string exceptionMessage)
        {
            // exceptionMessage is read only on the error path, so the success call passes null.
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
