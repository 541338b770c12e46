using System;

namespace SELNEVO.RDA.Serialization.PulDeserialization
{
    /// <summary>
    /// Identifies an unlock list: the application it is for, its checksum, and who made it when
    /// from which file.
    /// </summary>
    public class UnlockListHeader
    {
        public uint App { get; set; }

        public string CheckSum { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public string FileName { get; set; }
    }
}
