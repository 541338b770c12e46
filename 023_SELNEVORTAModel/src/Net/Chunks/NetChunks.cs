/*
 * Defines the ChunkTransferHeader protobuf message and the static holder that builds its file
 * descriptor. The NetChunksReflection static constructor turns embedded descriptor bytes into a
 * FileDescriptor and binds it to the ChunkTransferHeader type, its parser and its six property
 * names. ChunkTransferHeader.Descriptor reads back from that holder. Writing goes from WriteTo
 * into InternalWriteTo, which emits only non-default fields in field-number order, and
 * CalculateSize follows the same rules. Reading goes from MergeFrom(CodedInputStream) into
 * InternalMergeFrom, which switches on wire tags and keeps unrecognised tags in _unknownFields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.RTA.Model.Net.Chunks {

  /// <summary>Holder for reflection information generated from protos/API/net_chunks.proto</summary>
  public static partial class NetChunksReflection {

    #region Descriptor
    /// <summary>File descriptor for protos/API/net_chunks.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once by the static constructor and only read after that, through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static NetChunksReflection() {
      // The serialized descriptor is kept as base64 text and decoded once, the first time a static
      // member of this class is used.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chtwcm90b3MvQVBJL25ldF9jaHVua3MucHJvdG8SFHJ0YS5tb2RlbC5uZXQu",
            "Y2h1bmtzIrMBChNDaHVua1RyYW5zZmVySGVhZGVyEh4KFmNodW5rX3N0YXJ0",
            "X3RpbWVfZGVsdGEYASABKBISHAoUY2h1bmtfZHVyYXRpb25fZGVsdGEYAiAB",
            "KBISEwoLY2hhbm5lbF9pZHMYAyADKA0SGQoRY29tcHJlc3Npb25fZGVsdGEY",
            "BCABKAUSFwoPdW5wYWNrZWRfbGVuZ3RoGAUgASgFEhUKDXBhY2tlZF9sZW5n",
            "dGgYBiABKAVCH6oCHE1BVC5PQ1MuUlRBLk1vZGVsLk5ldC5DaHVua3NiBnBy",
            "b3RvMw=="));
      // No dependency descriptors are passed, so this file refers to no other message files. The
      // property-name array is paired with the message's fields by position, so its order has to
      // follow field numbers 1 to 6.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.RTA.Model.Net.Chunks.ChunkTransferHeader), global::SELNEVO.RTA.Model.Net.Chunks.ChunkTransferHeader.Parser, new[]{ "ChunkStartTimeDelta", "ChunkDurationDelta", "ChannelIds", "CompressionDelta", "UnpackedLength", "PackedLength" }, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  /// <summary>
  /// Normally, each data channel has its own data. However, an individual data channel might request to
  /// pack its data together with other data channels (in a technique called 'chunking'). When this technique
  /// is supported, more than one data channel will be included in a single NetData packet, transmitted as
  /// packed bytes behind the data for the first data channel. This header defines those packed bytes.
  /// <br>
  /// A single data chunk is the index range from:
  /// ChunkStartTimeDelta to (ChunkStartTimeDelta + ChunkDurationDelta-1)
  /// <br>
  /// Since the actual times are already stored in the main NetDataHeader, this header only contains
  /// delta values from that header. This means that ChunkStartTimeDelta will always be zero or positive,
  /// and that the absolute start time would by: DataHeader.FirstIndex + ChunkStartTimeDelta.
  /// <br>
  /// </summary>
  public sealed partial class ChunkTransferHeader : pb::IMessage<ChunkTransferHeader>, pb::IBufferMessage {
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// The factory supplies an empty instance, and the parser merges the input bytes into it.
    /// </summary>
    private static readonly pb::MessageParser<ChunkTransferHeader> _parser = new pb::MessageParser<ChunkTransferHeader>(() => new ChunkTransferHeader());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ChunkTransferHeader> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 is the message type that the single GeneratedClrTypeInfo entry in the reflection
      // holder registers.
      get { return global::SELNEVO.RTA.Model.Net.Chunks.NetChunksReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ChunkTransferHeader() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ChunkTransferHeader(ChunkTransferHeader other) : this() {
      // Scalars copy by value. ChannelIds is cloned, so the copy and the source do not share one
      // list, and unknown fields are cloned too.
      chunkStartTimeDelta_ = other.chunkStartTimeDelta_;
      chunkDurationDelta_ = other.chunkDurationDelta_;
      channelIds_ = other.channelIds_.Clone();
      compressionDelta_ = other.compressionDelta_;
      unpackedLength_ = other.unpackedLength_;
      packedLength_ = other.packedLength_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ChunkTransferHeader Clone() {
      return new ChunkTransferHeader(this);
    }

    /// <summary>Field number for the "chunk_start_time_delta" field.</summary>
    public const int ChunkStartTimeDeltaFieldNumber = 1;
    private long chunkStartTimeDelta_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long ChunkStartTimeDelta {
      get { return chunkStartTimeDelta_; }
      set {
        chunkStartTimeDelta_ = value;
      }
    }

    /// <summary>Field number for the "chunk_duration_delta" field.</summary>
    public const int ChunkDurationDeltaFieldNumber = 2;
    private long chunkDurationDelta_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long ChunkDurationDelta {
      get { return chunkDurationDelta_; }
      set {
        chunkDurationDelta_ = value;
      }
    }

    /// <summary>Field number for the "channel_ids" field.</summary>
    public const int ChannelIdsFieldNumber = 3;
    private static readonly pb::FieldCodec<uint> _repeated_channelIds_codec
        = pb::FieldCodec.ForUInt32(26);
    /// <summary>
    /// The list is readonly and never null, so ChannelIds has no setter and callers change the list
    /// in place.
    /// </summary>
    private readonly pbc::RepeatedField<uint> channelIds_ = new pbc::RepeatedField<uint>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<uint> ChannelIds {
      get { return channelIds_; }
    }

    /// <summary>Field number for the "compression_delta" field.</summary>
    public const int CompressionDeltaFieldNumber = 4;
    private int compressionDelta_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CompressionDelta {
      get { return compressionDelta_; }
      set {
        compressionDelta_ = value;
      }
    }

    /// <summary>Field number for the "unpacked_length" field.</summary>
    public const int UnpackedLengthFieldNumber = 5;
    private int unpackedLength_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int UnpackedLength {
      get { return unpackedLength_; }
      set {
        unpackedLength_ = value;
      }
    }

    /// <summary>Field number for the "packed_length" field.</summary>
    public const int PackedLengthFieldNumber = 6;
    private int packedLength_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PackedLength {
      get { return packedLength_; }
      set {
        packedLength_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ChunkTransferHeader);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ChunkTransferHeader other) {
      // A null argument, including a non-ChunkTransferHeader passed through Equals(object), is
      // unequal.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ChunkStartTimeDelta != other.ChunkStartTimeDelta) return false;
      if (ChunkDurationDelta != other.ChunkDurationDelta) return false;
      // RepeatedField equality compares element by element in order, so [1,2] and [2,1] differ.
      if(!channelIds_.Equals(other.channelIds_)) return false;
      if (CompressionDelta != other.CompressionDelta) return false;
      if (UnpackedLength != other.UnpackedLength) return false;
      if (PackedLength != other.PackedLength) return false;
      // Two messages that both have no unknown fields hold null here, and these compare as equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Only non-default scalars are XORed in. Equal messages hold equal fields, so they also
      // produce equal hashes.
      int hash = 1;
      if (ChunkStartTimeDelta != 0L) hash ^= ChunkStartTimeDelta.GetHashCode();
      if (ChunkDurationDelta != 0L) hash ^= ChunkDurationDelta.GetHashCode();
      hash ^= channelIds_.GetHashCode();
      if (CompressionDelta != 0) hash ^= CompressionDelta.GetHashCode();
      if (UnpackedLength != 0) hash ^= UnpackedLength.GetHashCode();
      if (PackedLength != 0) hash ^= PackedLength.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Zero values are skipped, so a zero field is not on the wire and reads back as zero. Tag 8
      // is field 1 with varint wire type. ZigZag encoding keeps small negative deltas short, for
      // example -1 encodes as 1.
      if (ChunkStartTimeDelta != 0L) {
        output.WriteRawTag(8);
        output.WriteSInt64(ChunkStartTimeDelta);
      }
      if (ChunkDurationDelta != 0L) {
        output.WriteRawTag(16);
        output.WriteSInt64(ChunkDurationDelta);
      }
      // With the tag-26 codec, the ids are written as one packed length-delimited record. Nothing
      // is written when the list is empty.
      channelIds_.WriteTo(ref output, _repeated_channelIds_codec);
      if (CompressionDelta != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(CompressionDelta);
      }
      if (UnpackedLength != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(UnpackedLength);
      }
      if (PackedLength != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(PackedLength);
      }
      // Unknown fields kept from an earlier parse are written back after the known fields, so they
      // survive a round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Each branch adds the same bytes that InternalWriteTo writes: one tag byte plus the value's
      // varint size. For example, ChunkStartTimeDelta 5 zigzags to 10, which takes 1 byte, for a
      // total of 2.
      int size = 0;
      if (ChunkStartTimeDelta != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeSInt64Size(ChunkStartTimeDelta);
      }
      if (ChunkDurationDelta != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeSInt64Size(ChunkDurationDelta);
      }
      // The packed size includes the tag, the length prefix and every id's varint. An empty list
      // adds 0.
      size += channelIds_.CalculateSize(_repeated_channelIds_codec);
      if (CompressionDelta != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CompressionDelta);
      }
      if (UnpackedLength != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UnpackedLength);
      }
      if (PackedLength != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PackedLength);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ChunkTransferHeader other) {
      // A null source is a no-op, not an error.
      if (other == null) {
        return;
      }
      // A zero in the source never clears a value that is already set here. Only non-zero source
      // values overwrite.
      if (other.ChunkStartTimeDelta != 0L) {
        ChunkStartTimeDelta = other.ChunkStartTimeDelta;
      }
      if (other.ChunkDurationDelta != 0L) {
        ChunkDurationDelta = other.ChunkDurationDelta;
      }
      // Channel ids are appended, not replaced, and duplicates are kept. For example, [1,2] merged
      // with [2,3] gives [1,2,2,3].
      channelIds_.Add(other.channelIds_);
      if (other.CompressionDelta != 0) {
        CompressionDelta = other.CompressionDelta;
      }
      if (other.UnpackedLength != 0) {
        UnpackedLength = other.UnpackedLength;
      }
      if (other.PackedLength != 0) {
        PackedLength = other.PackedLength;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Tags that are not listed are stored rather than dropped, so re-serialising keeps
            // them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // If a field appears more than once in the input, the last value read wins.
          case 8: {
            ChunkStartTimeDelta = input.ReadSInt64();
            break;
          }
          case 16: {
            ChunkDurationDelta = input.ReadSInt64();
            break;
          }
          // Tag 26 is the packed, length-delimited form of field 3, and tag 24 is a single
          // unpacked varint. Both are accepted, whichever way the sender encoded the ids.
          case 26:
          case 24: {
            channelIds_.AddEntriesFrom(ref input, _repeated_channelIds_codec);
            break;
          }
          case 32: {
            // Fields 4 to 6 use plain Int32 varints, not ZigZag, so a negative value here takes
            // ten bytes on the wire.
            CompressionDelta = input.ReadInt32();
            break;
          }
          case 40: {
            UnpackedLength = input.ReadInt32();
            break;
          }
          case 48: {
            PackedLength = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  #endregion
}

#endregion Designer generated code
