using SELNEVO.FFC.Protobuf;
using Google.Protobuf;

namespace SELNEVO.FFC.Diagnostics
{
    /// <summary>
    /// Interface for components that consume parsed block-level data.
    /// </summary>
    public interface IBlockConsumer<T> where T : IMessage<T>
    {
        /// <summary>
        /// Gets the corresponding parser instance for this block type.
        /// </summary>
        MessageParser<T> BlockParser { get; }

        /// <summary>
        /// Called when the block is parsed.
        /// </summary>
        /// <param name="blockOffset">The block offset</param>
        /// <param name="block">The parsed block.</param>
        void ConsumeParsedBlock(long blockOffset, T block);
    }

    /// <summary>
    /// The interface for consuming bloom filter data.
    /// </summary>
    public interface IBloomFilterConsumer
    {
        /// <summary>
        /// Called when the bloom filter block is parsed.
        /// </summary>
        /// <param name="bloomFilter">The parsed bloom filter.</param>
        void ConsumeParsedBloomFilter(BloomFilter bloomFilter);
    }

    /// <summary>
    /// The interface for consuming index data.
    /// </summary>
    public interface IIndexConsumer : IBloomFilterConsumer
    {
        /// <summary>
        /// Called when the start of index blocks is encountered.
        /// </summary>
        void StartIndexBlocks();

        /// <summary>
        /// Called for parsed summary index blocks.
        /// </summary>
        /// <param name="blockOffset">The block's offset.</param>
        /// <param name="summaryIndex">The parsed summary index.</param>
        void ConsumeParsedIndexBlock(long blockOffset, SummaryIndexBlock summaryIndex);

        /// <summary>
        /// Called for parsed nonsummary index blocks.
        /// </summary>
        /// <param name="blockOffset">The block's offset.</param>
        /// <param name="index">The parsed index.</param>
        void ConsumeParsedIndexBlock(long blockOffset, IndexBlock index);

        /// <summary>
        /// Called when the end of index blocks is encountered.
        /// </summary>
        void EndIndexBlocks();
    }

    /// <summary>
    /// The interface for parsed record data.
    /// </summary>
    /// <typeparam name="T">The record type.</typeparam>
    public interface IRecordsConsumer<T> where T : IMessage<T>
    {
        /// <summary>
        /// Called when the start of a data block is encountered. Used
        /// with <see cref="EndBlock"/> to denote a group of records
        /// from the same data block.
        /// </summary>
        /// <param name="blockOffset">The block offset.</param>
        void StartBlock(long blockOffset);
        /// <summary>
        /// Called when a record is parsed.
        /// </summary>
        /// <param name="recordOffset">The record's uncompressed offset.</param>
        /// <param name="record">The parsed record.</param>
        void ConsumeParsedRecord(int recordOffset, T record);
        /// <summary>
        /// Called when the end of a data block is encountered.
        /// </summary>
        void EndBlock();
    }
}
