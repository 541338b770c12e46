namespace SELNEVO.RDA.Serialization.PulDeserialization
{
    /// <summary>
    /// The party that owns an unlock list.
    /// </summary>
    public class UnlockListOwner
    {
        public uint OwnerId { get; set; }
    }
}
