/*
 * Event data carrying an array of file strings; the array is stored by reference as passed, with
 * no null check.
 */
using System;

namespace ZenteRix.Plugins.VideoDisplay.Model
{
    internal sealed class VideoFilesEventArgs : EventArgs
    {
        #region Constructors

        public VideoFilesEventArgs(string[] files)
        {
            Files = files;
        }

        #endregion Constructors

        #region Properties

        public string[] Files { get; }

        #endregion Properties
    }
}
