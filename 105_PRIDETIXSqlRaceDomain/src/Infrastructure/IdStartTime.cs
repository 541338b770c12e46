/*
 * Immutable value that pairs a uint id with a start timestamp, with value equality so it works as
 * a key in hash-based collections.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal struct IdStartTime
    {
        private readonly uint id;
        private readonly long startTime;

        public IdStartTime(uint id, long startTime)
        {
            this.id = id;
            this.startTime = startTime;
        }

        public long StartTime
        {
            get { return startTime; }
        }

        public uint Id
        {
            get { return id; }
        }

        public override string ToString()
        {
            return string.Format("Id {0}, StartTime {1}", Id, StartTime);
        }

        /// <summary>
        /// Equal values always hash alike because both fields are combined by XOR. Equals accepts
        /// only another IdStartTime whose id and start time both match.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ StartTime.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is IdStartTime)
            {
                var timeId = (IdStartTime) obj;
                return timeId.Id == Id && timeId.StartTime == StartTime;
            }
            return false;
        }
    }
}
