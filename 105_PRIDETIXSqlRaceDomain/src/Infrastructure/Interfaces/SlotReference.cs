/*
 * Wraps a byte array used as slot storage and copies data into and out of it with
 * Buffer.BlockCopy. The sample-based overloads convert sample positions and counts into byte
 * offsets by multiplying by sampleSize, then call the byte-based overloads. GetDataReference
 * builds a DataRef over the same array using the same offset and length arithmetic.
 */
using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Holds a reference to a slot both by way of it's backing storage byte array and the in use state for the object
    /// </summary>
    internal class SlotReference
    {
        private readonly byte[] slotStorage;

        public SlotReference(byte[] slotStorage)
        {
            this.slotStorage = slotStorage;
        }

        public byte[] SlotStorage
        {
            get { return slotStorage; }
        }

        /// <summary>
        /// Can only be set from outside the class; inside it, only ToString reads the value.
        /// </summary>
        public bool IsInUse { private get; set; }

        /// <summary>
        /// The size of the slot storage array
        /// </summary>
        public int SlotSize
        {
            get
            {
                // A null storage array reports a size of 0.
                return slotStorage == null ? 0 : slotStorage.Length;
            }
        }

        public void WriteToSlot(int positionOfFirstSampleInSlot, byte[] sourceData, int positionOfFirstSampleInSourceData, int sampleSize, int numberOfSamplesToCopy)
        {
            // Example: slot position 3, source position 1, sampleSize 8 and 2 samples copy 16
            // bytes from source offset 8 to slot offset 24.
            WriteToSlot(positionOfFirstSampleInSlot * sampleSize,
                        sourceData,
                        positionOfFirstSampleInSourceData * sampleSize,
                        numberOfSamplesToCopy * sampleSize);
        }

        public DataRef GetDataReference(int positionOfFirstSampleInSlot, int numberOfSamplesToRead, int sampleSize)
        {
            return new DataRef(slotStorage, positionOfFirstSampleInSlot * sampleSize, numberOfSamplesToRead * sampleSize);
        }

        public void ReadFromSlot(int positionOfFirstSampleInSlot, int numberOfSamplesToRead, int sampleSize, int targetDataOffset, ref byte[] targetData)
        {
            ReadFromSlot(positionOfFirstSampleInSlot * sampleSize, numberOfSamplesToRead * sampleSize, targetDataOffset, ref targetData);
        }

        public void ReadFromSlot(int offsetIntoSlot, int numberOfBytesToRead, int offsetIntoTargetData, ref byte[] targetData)
        {
            // BlockCopy throws if either range runs past the end of its array. targetData is
            // written in place and is never replaced.
            Buffer.BlockCopy(slotStorage, offsetIntoSlot, targetData, offsetIntoTargetData, numberOfBytesToRead);
        }

        public void WriteToSlot(int offsetIntoSlot, byte[] sourceData, int offsetIntoSourceData, int numberOfBytesToCopy)
        {
            Buffer.BlockCopy(sourceData, offsetIntoSourceData, slotStorage, offsetIntoSlot, numberOfBytesToCopy);
        }

        public override string ToString()
        {
            return string.Format("IsInUse {0}, SlotSize {1}", IsInUse, SlotSize);
        }
    }
}
