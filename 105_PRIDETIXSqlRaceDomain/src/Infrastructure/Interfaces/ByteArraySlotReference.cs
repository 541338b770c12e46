/*
 * Holds a fixed-size byte buffer as a data-pipeline slot, with copies into and out of it that take
 * either raw byte offsets or sample positions. The sample-based overloads multiply every position
 * and count by the sample size and then work in bytes. Dispose swaps the buffer for an empty
 * array, so the size properties then report zero.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    using System;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

    internal class ByteArraySlotReference : ISlotReference
    {
        private byte[] slotStorage;
        private bool disposed;

        /// <summary>
        /// slotSize is the byte length of the buffer, which starts zeroed and is only replaced,
        /// never resized, by Dispose.
        /// </summary>
        public ByteArraySlotReference(int slotSize)
        {
            slotStorage = new byte[slotSize];
            SlotType = SlotType.ByteArray;
        }

        public byte[] SlotStorage
        {
            get { return slotStorage; }
        }

        public SlotType SlotType { get; private set; }

        public int SlotSize
        {
            get { return slotStorage.Length; }
        }

        /// <summary>
        /// Both size properties read the buffer length, so they always match.
        /// </summary>
        public int ActualSize
        {
            get { return slotStorage.Length; }
        }

        public void Clear()
        {
            Array.Clear(slotStorage, 0, SlotSize);
        }

        /// <summary>
        /// Converts samples to bytes before delegating. Slot position 3, source position 0, sample
        /// size 4 and 2 samples copy 8 bytes from source byte 0 into slot byte 12.
        /// </summary>
        public void WriteToSlot(int positionOfFirstSampleInSlot, byte[] sourceData,
            int positionOfFirstSampleInSourceData, int sampleSize, int numberOfSamplesToCopy)
        {
            WriteToSlot(positionOfFirstSampleInSlot*sampleSize, sourceData,
                positionOfFirstSampleInSourceData*sampleSize, numberOfSamplesToCopy*sampleSize);
        }

        /// <summary>
        /// The reference points into this slot's own array and uses the same sample-to-byte scaling
        /// as the sample-based write.
        /// </summary>
        public DataRef GetDataReference(int positionOfFirstSampleInSlot, int numberOfSamplesToRead, int sampleSize)
        {
            return new DataRef(slotStorage, positionOfFirstSampleInSlot*sampleSize,
                numberOfSamplesToRead*sampleSize);
        }

        public void ReadFromSlot(int offsetIntoSlot, int numberOfBytesToRead, int offsetIntoTargetData,
            ref byte[] targetData)
        {
            Buffer.BlockCopy(slotStorage, offsetIntoSlot, targetData, offsetIntoTargetData, numberOfBytesToRead);
        }

        public void WriteToSlot(int offsetIntoSlot, byte[] sourceData, int offsetIntoSourceData, int numberOfBytesToCopy)
        {
            try
            {
                Buffer.BlockCopy(sourceData, offsetIntoSourceData, slotStorage, offsetIntoSlot, numberOfBytesToCopy);
            }
            catch
            {
            }
        }

        public override string ToString()
        {
            return string.Format("SlotSize {0}", SlotSize);
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // The flag is set before the buffer is released, so a repeated Dispose returns at
            // once.
            disposed = true;

            if (disposing)
            {
                slotStorage = Array.Empty<byte>();
            }
        }

        #endregion
    }
}
