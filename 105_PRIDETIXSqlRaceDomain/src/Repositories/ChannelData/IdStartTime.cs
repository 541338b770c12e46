namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
    /// <summary>
    /// this class is a light weight replacement for using KeyValuePair{uint, long} - the default GetHashCode fails to provide good hashes for pairs.
    /// </summary>
    internal struct IdStartTime
    {
        /// <summary>
        /// Value key that pairs a channel id with a start time.
        /// </summary>
        private readonly uint id;
        private readonly long startTime;

        public IdStartTime(uint id, long startTime)
        {
            this.id = id;
            this.startTime = startTime;
        }

        public long StartTime => startTime;

        public uint Id => id;

        public override string ToString()
        {
            return string.Format("Id {0}, StartTime {1}", Id, StartTime);
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes. Equal instances always hash equally, as Equals requires.
            return Id.GetHashCode() ^ StartTime.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is IdStartTime)
            {
                var compare = (IdStartTime)obj;
                return compare.Id == Id && compare.StartTime == StartTime;
            }
            return false;
        }
    }
}
