/*
 * Reads length-prefixed protobuf records one after another from an in-memory block. A single
 * cursor is shared and advanced by Seek, ReadRecord and both enumerations.
 */
using System;
using Google.Protobuf;
using SELNEVO.FFC.Protobuf;
using System.Collections;
using System.Collections.Generic;

namespace SELNEVO.FFC
{
    /// <summary>
    /// Reads the length-prefixed records of a block in sequence. WithOffsets() also returns the offset of each record.
    /// </summary>
    /// <typeparam name="T">The record type</typeparam>
    public sealed class FastConfigRecordParser<T> : IEnumerable<T> where T : IMessage<T>
    {
        readonly MessageParser<T> parser;
        readonly byte[] block;
        int offset;

        FastConfigRecordParser(MessageParser<T> parser, byte[] block)
        {
            this.parser = parser;
            this.block = block;
        }

        public static FastConfigRecordParser<TT> Parse<TT>(MessageParser<TT> parser, byte[] block) where TT : IMessage<TT>
        { 
            if (parser == null)
                throw new ArgumentNullException(nameof(parser));
            if (block == null)
                throw new ArgumentNullException(nameof(block));
            return new FastConfigRecordParser<TT>(parser, block);
        }

        public FastConfigRecordParser<T> Seek(int offset)
        {
            this.offset = offset;
            return this;
        }

        public int Offset => offset;

        public T ReadRecord()
        {
            // At the end of the block this returns default, which is null for message classes and
            // ends both enumerations.
            if (offset >= block.Length)
            {
                return default(T);
            }
            // The length is read at offset, and offset is moved past it, so the payload parse
            // starts right after the prefix.
            int recordLength = BlockUtils.ReadProtobufLength(block, ref offset);
            T parsed = parser.ParseFrom(block, offset, recordLength);
            offset += recordLength;
            return parsed;
        }

        public T ReadRecord(out int recordOffset)
        {
            // The reported offset is that of the length prefix, the same value the record
            // committers store as UncompressedOffset, so seeking to it reads the record back.
            recordOffset = offset;
            return ReadRecord();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumeration starts at the current offset, not the block start, so a second
            // enumeration continues where the first stopped unless Seek is called first.
            for (T item; (item = ReadRecord()) != null;)
                yield return item;
        }

        public IEnumerable<(T item, long offset)> WithOffsets()
        {
            for (T item; (item = ReadRecord(out int offset)) != null;)
                yield return (item, offset);
        }
    }
}
