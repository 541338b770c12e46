/*
 * Holds one source channel's settings (channel ids, controller id, address, high byte, interval,
 * two byte orders and a data type) as a protobuf message and converts it to and from the protobuf
 * binary format. Writing runs WriteTo into InternalWriteTo, which emits only fields that are not
 * zero. Reading runs MergeFrom(CodedInputStream) into InternalMergeFrom, which loops over tags and
 * keeps unrecognised ones in _unknownFields so that they are written back out unchanged.
 * CalculateSize must agree byte for byte with InternalWriteTo. GetHashCode and MergeFrom(other)
 * skip zero values in the same way.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.FFC.Configuration.Format.Protobuf {
  #region Messages
  public sealed partial class SourceChannelDescription : pb::IMessage<SourceChannelDescription>, pb::IBufferMessage {
    /// <summary>
    /// One shared parser builds a fresh instance for each parse through the constructor, so
    /// OnConstruction runs on parsed messages as well.
    /// </summary>
    private static readonly pb::MessageParser<SourceChannelDescription> _parser = new pb::MessageParser<SourceChannelDescription>(() => new SourceChannelDescription());
    /// <summary>
    /// Stays null until a tag that no case recognises is read or merged in; every method checks for
    /// or tolerates null here.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<SourceChannelDescription> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by position 8 in the message list of AtlasFFCReflection's file
      // descriptor, so this index depends on the order of messages in that schema.
      get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.AtlasFFCReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SourceChannelDescription() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SourceChannelDescription(SourceChannelDescription other) : this() {
      // Every field is a value type, so plain assignment gives the copy its own values.
      channelId_ = other.channelId_;
      channelByteOrder_ = other.channelByteOrder_;
      unitByteOrder_ = other.unitByteOrder_;
      dataType_ = other.dataType_;
      sourceChannelControllerId_ = other.sourceChannelControllerId_;
      sourceChannelAddress_ = other.sourceChannelAddress_;
      sourceChannelId_ = other.sourceChannelId_;
      highByte_ = other.highByte_;
      interval_ = other.interval_;
      // The unknown-field set is cloned, not shared, so that merging into the copy later does not
      // change the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SourceChannelDescription Clone() {
      // Gives an independent copy through the copy constructor.
      return new SourceChannelDescription(this);
    }

    /// <summary>Field number for the "channel_id" field.</summary>
    public const int ChannelIdFieldNumber = 1;
    private uint channelId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint ChannelId {
      get { return channelId_; }
      set {
        channelId_ = value;
      }
    }

    /// <summary>Field number for the "channel_byte_order" field.</summary>
    public const int ChannelByteOrderFieldNumber = 2;
    /// <summary>
    /// The 0 default is ByteOrder.BigEndian, which is also what an absent field decodes to.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder channelByteOrder_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder ChannelByteOrder {
      get { return channelByteOrder_; }
      set {
        channelByteOrder_ = value;
      }
    }

    /// <summary>Field number for the "unit_byte_order" field.</summary>
    public const int UnitByteOrderFieldNumber = 3;
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder unitByteOrder_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder UnitByteOrder {
      get { return unitByteOrder_; }
      set {
        unitByteOrder_ = value;
      }
    }

    /// <summary>Field number for the "data_type" field.</summary>
    public const int DataTypeFieldNumber = 4;
    /// <summary>
    /// The 0 default is SourceDataType.Ubyte.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.SourceChannelDescription.Types.SourceDataType dataType_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.SourceChannelDescription.Types.SourceDataType DataType {
      get { return dataType_; }
      set {
        dataType_ = value;
      }
    }

    /// <summary>Field number for the "source_channel_controller_id" field.</summary>
    public const int SourceChannelControllerIdFieldNumber = 5;
    private uint sourceChannelControllerId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint SourceChannelControllerId {
      get { return sourceChannelControllerId_; }
      set {
        sourceChannelControllerId_ = value;
      }
    }

    /// <summary>Field number for the "source_channel_address" field.</summary>
    public const int SourceChannelAddressFieldNumber = 6;
    private uint sourceChannelAddress_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint SourceChannelAddress {
      get { return sourceChannelAddress_; }
      set {
        sourceChannelAddress_ = value;
      }
    }

    /// <summary>Field number for the "source_channel_id" field.</summary>
    public const int SourceChannelIdFieldNumber = 7;
    private uint sourceChannelId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint SourceChannelId {
      get { return sourceChannelId_; }
      set {
        sourceChannelId_ = value;
      }
    }

    /// <summary>Field number for the "high_byte" field.</summary>
    public const int HighByteFieldNumber = 8;
    private uint highByte_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint HighByte {
      get { return highByte_; }
      set {
        highByte_ = value;
      }
    }

    /// <summary>Field number for the "interval" field.</summary>
    public const int IntervalFieldNumber = 9;
    private ulong interval_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong Interval {
      get { return interval_; }
      set {
        interval_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as-cast turns any object of another type into null, so Equals returns false for it.
      return Equals(other as SourceChannelDescription);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(SourceChannelDescription other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ChannelId != other.ChannelId) return false;
      if (ChannelByteOrder != other.ChannelByteOrder) return false;
      if (UnitByteOrder != other.UnitByteOrder) return false;
      if (DataType != other.DataType) return false;
      if (SourceChannelControllerId != other.SourceChannelControllerId) return false;
      if (SourceChannelAddress != other.SourceChannelAddress) return false;
      if (SourceChannelId != other.SourceChannelId) return false;
      if (HighByte != other.HighByte) return false;
      if (Interval != other.Interval) return false;
      // Two messages that are equal field by field still differ if one of them carried
      // unrecognised fields and the other did not.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Zero fields are skipped, so a field left at its default adds nothing. This keeps the hash
      // consistent with Equals, because equal messages have the same non-zero fields.
      int hash = 1;
      if (ChannelId != 0) hash ^= ChannelId.GetHashCode();
      if (ChannelByteOrder != 0) hash ^= ChannelByteOrder.GetHashCode();
      if (UnitByteOrder != 0) hash ^= UnitByteOrder.GetHashCode();
      if (DataType != 0) hash ^= DataType.GetHashCode();
      if (SourceChannelControllerId != 0) hash ^= SourceChannelControllerId.GetHashCode();
      if (SourceChannelAddress != 0) hash ^= SourceChannelAddress.GetHashCode();
      if (SourceChannelId != 0) hash ^= SourceChannelId.GetHashCode();
      if (HighByte != 0) hash ^= HighByte.GetHashCode();
      if (Interval != 0UL) hash ^= Interval.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text meant for diagnostics and logging, not for storage.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is (field number << 3) | wire type. Every field here is a varint (wire type 0),
      // so field 1 gives 8 and field 9 gives (9 << 3) | 0 = 72. Fields equal to 0 are omitted, as
      // proto3 does.
      if (ChannelId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(ChannelId);
      }
      // An enum is written as its int value. BigEndian (0) is therefore never written, while
      // LittleEndian writes the tag 16 followed by 1.
      if (ChannelByteOrder != 0) {
        output.WriteRawTag(16);
        output.WriteEnum((int) ChannelByteOrder);
      }
      if (UnitByteOrder != 0) {
        output.WriteRawTag(24);
        output.WriteEnum((int) UnitByteOrder);
      }
      if (DataType != 0) {
        output.WriteRawTag(32);
        output.WriteEnum((int) DataType);
      }
      if (SourceChannelControllerId != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(SourceChannelControllerId);
      }
      if (SourceChannelAddress != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(SourceChannelAddress);
      }
      if (SourceChannelId != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(SourceChannelId);
      }
      if (HighByte != 0) {
        output.WriteRawTag(64);
        output.WriteUInt32(HighByte);
      }
      if (Interval != 0UL) {
        output.WriteRawTag(72);
        output.WriteUInt64(Interval);
      }
      // Writes the unrecognised fields back after the known ones, so a message read and written
      // again keeps data that this schema does not describe.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Has to follow the same zero checks as InternalWriteTo, or buffer sizes and length prefixes
      // would not match the bytes written.
      int size = 0;
      if (ChannelId != 0) {
        // The leading 1 is the tag byte, because all field numbers are at most 15 and their tags
        // fit one varint byte. For example, ChannelId = 300 needs a 2-byte varint, which gives 1 +
        // 2 = 3 bytes.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ChannelId);
      }
      if (ChannelByteOrder != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ChannelByteOrder);
      }
      if (UnitByteOrder != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) UnitByteOrder);
      }
      if (DataType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) DataType);
      }
      if (SourceChannelControllerId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SourceChannelControllerId);
      }
      if (SourceChannelAddress != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SourceChannelAddress);
      }
      if (SourceChannelId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SourceChannelId);
      }
      if (HighByte != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(HighByte);
      }
      if (Interval != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Interval);
      }
      // Adds the encoded size of any fields that no case recognised, matching their write at the
      // end of InternalWriteTo.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(SourceChannelDescription other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-zero values overwrite this message, so a merge can never reset a field to 0. For
      // example, merging a message with ChannelByteOrder BigEndian into one with LittleEndian
      // leaves LittleEndian in place.
      if (other.ChannelId != 0) {
        ChannelId = other.ChannelId;
      }
      if (other.ChannelByteOrder != 0) {
        ChannelByteOrder = other.ChannelByteOrder;
      }
      if (other.UnitByteOrder != 0) {
        UnitByteOrder = other.UnitByteOrder;
      }
      if (other.DataType != 0) {
        DataType = other.DataType;
      }
      if (other.SourceChannelControllerId != 0) {
        SourceChannelControllerId = other.SourceChannelControllerId;
      }
      if (other.SourceChannelAddress != 0) {
        SourceChannelAddress = other.SourceChannelAddress;
      }
      if (other.SourceChannelId != 0) {
        SourceChannelId = other.SourceChannelId;
      }
      if (other.HighByte != 0) {
        HighByte = other.HighByte;
      }
      if (other.Interval != 0UL) {
        Interval = other.Interval;
      }
      // Combines both unknown-field sets rather than replacing this message's own set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls back into InternalMergeFrom. Because fields are merged and not reset,
      // reading into a message that already holds values keeps any field absent from the input.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. A field repeated in the
      // input takes its last value.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any tag not listed below, including a known field number sent with another wire type,
          // is kept in _unknownFields instead of failing.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            ChannelId = input.ReadUInt32();
            break;
          }
          case 16: {
            // The cast keeps any int read, so a number that no ByteOrder member names survives as
            // an unnamed enum value. It is written back as that same number.
            channelByteOrder_ = (global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder) input.ReadEnum();
            break;
          }
          case 24: {
            unitByteOrder_ = (global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder) input.ReadEnum();
            break;
          }
          case 32: {
            // As with the byte orders, a number beyond Float64 is kept as an unnamed
            // SourceDataType value rather than rejected.
            DataType = (global::SELNEVO.FFC.Configuration.Format.Protobuf.SourceChannelDescription.Types.SourceDataType) input.ReadEnum();
            break;
          }
          case 40: {
            SourceChannelControllerId = input.ReadUInt32();
            break;
          }
          case 48: {
            SourceChannelAddress = input.ReadUInt32();
            break;
          }
          case 56: {
            SourceChannelId = input.ReadUInt32();
            break;
          }
          case 64: {
            HighByte = input.ReadUInt32();
            break;
          }
          case 72: {
            // Interval is the only 64-bit field. It is read and written as a uint64 varint of up
            // to 10 bytes.
            Interval = input.ReadUInt64();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the SourceChannelDescription message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// Ubyte is 0, so it is the value a missing data_type field reads back as. Unknown (7) is an
      /// ordinary listed value that is written to the wire like any other.
      /// </summary>
      public enum SourceDataType {
        [pbr::OriginalName("SOURCE_DATA_TYPE_UBYTE")] Ubyte = 0,
        [pbr::OriginalName("SOURCE_DATA_TYPE_SBYTE")] Sbyte = 1,
        [pbr::OriginalName("SOURCE_DATA_TYPE_UWORD")] Uword = 2,
        [pbr::OriginalName("SOURCE_DATA_TYPE_SWORD")] Sword = 3,
        [pbr::OriginalName("SOURCE_DATA_TYPE_ULONG")] Ulong = 4,
        [pbr::OriginalName("SOURCE_DATA_TYPE_SLONG")] Slong = 5,
        [pbr::OriginalName("SOURCE_DATA_TYPE_FLOAT")] Float = 6,
        [pbr::OriginalName("SOURCE_DATA_TYPE_UNKNOWN")] Unknown = 7,
        [pbr::OriginalName("SOURCE_DATA_TYPE_QWORD")] Qword = 8,
        [pbr::OriginalName("SOURCE_DATA_TYPE_SQWORD")] Sqword = 9,
        [pbr::OriginalName("SOURCE_DATA_TYPE_FLOAT64")] Float64 = 10,
      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
