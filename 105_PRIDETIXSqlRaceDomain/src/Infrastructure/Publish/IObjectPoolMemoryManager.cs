namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    /// <summary>
    /// Tracks pool memory use against a limit.
    /// </summary>
    internal interface IObjectPoolMemoryManager
    {
        /// <summary>
        /// Gets/Sets the size of the object in bytes
        /// </summary>
        long CurrentSize { get; set; }

        /// <summary>
        /// Calculates the size of the element in bytes.
        /// </summary>
        /// <param name="sizeInByte"></param>
        void AddElement(long sizeInByte);

        /// <summary>
        /// Checks whether the object is full or not
        /// </summary>
        /// <param name="sizeInByte"></param>
        /// <returns></returns>
        bool IsCacheFull(long sizeInByte);

        /// <summary>
        /// Adds an element's size worked out from the three array lengths, for example 10 longs, 10
        /// doubles and 10 enums.
        /// </summary>
        void AddElement(int lengthLong, int lengthDouble, int lengthEnum);
        /// <summary>
        /// Checks against the current size.
        /// </summary>
        bool IsCacheFull();
        /// <summary>
        /// Should match an earlier AddElement call.
        /// </summary>
        void RemoveElement(int sizeInBytes);
    }
}
