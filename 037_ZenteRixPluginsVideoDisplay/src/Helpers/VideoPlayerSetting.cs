/*
 * A plain serializable record of one video player's settings: whether its options panel shows, its
 * lock mode, offset, timeline value and video file.
 */
using System;

using ZenteRix.Plugins.VideoDisplay.Model;

namespace ZenteRix.Plugins.VideoDisplay.Helpers
{
    [Serializable]
    internal sealed class VideoPlayerSetting
    {
        #region Public properties

        public bool IsOptionsPanelVisible { get; set; }
        public LockMode LockMode { get; set; }
        public long Offset { get; set; }
        public long TimelineValue { get; set; }
        public string VideoFile { get; set; }

        #endregion Public properties

        #region System methods

        /// <summary>
        /// All five properties go into one line; a null VideoFile shows as nothing after "VideoFile
        /// ".
        /// </summary>
        public override string ToString()
        {
            return $"VideoPlayerSetting: " +
                $"IsOptionsPanelVisible {IsOptionsPanelVisible}, " +
                $"LockMode {LockMode}, " +
                $"Offset {Offset}, " +
                $"TimelineValue {TimelineValue}, " +
                $"VideoFile {VideoFile}";
        }

        #endregion System methods
    }
}
