namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// A session logged on a unit, as the unit lists it for offloading.
    /// </summary>
    public class OffloadSessionInfo
    {
        public string Laps { get; set; }

        public string Length { get; set; }

        public string StartDateTime { get; set; }

        public string EndDateTime { get; set; }

        public string RunTypeNumber { get; set; }

        public string MachineIp { get; set; }

        public string ConfigId { get; set; }

        public ushort SessionId { get; set; }

        public bool IsOffloaded { get; set; }

        public bool IsSelected { get; set; }
    }
}
