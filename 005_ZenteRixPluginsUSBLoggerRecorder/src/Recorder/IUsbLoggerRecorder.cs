/*
 * Describes a recorder with editable session details and their source, a bin folder setting, a
 * file list that RefreshUsbLogBinFilesList rebuilds, an option to append the log file name to the
 * session, and per-file processing progress events.
 */
using ZenteRix.Api.Recorders;
using System;
using System.Collections.Generic;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;


namespace ZenteRix.Plugins.USBLoggerRecorder.Recorder
{
    internal interface IUsbLoggerRecorder : IRecorder, IDisposable
    {
        IList<SessionDetail> SessionDetails { get; set; }

        SessionDetailsSource SessionDetailsSource { get; set; }

        string? UsbLoggerBinFolderPaths { get; set; }
        IList<UsbLogBinFileInfo> UsbLogBinFileInfos { get; }
        bool AppendUsbLogFileNameToSession { get; set; }
        event EventHandler<UsbLogBinFileProcessingProgressEventArgs> BinFileProcessingProgressUpdated;
        void RefreshUsbLogBinFilesList();
    }
}
