/*
 * Defines the protobuf message for one channel, with an id, a name, an interval, a data type and a
 * data source. Parsing goes through Parser or MergeFrom(CodedInputStream), which hands off to
 * InternalMergeFrom to read tagged fields one by one. Writing goes through WriteTo, which hands
 * off to InternalWriteTo. CalculateSize must count exactly the bytes InternalWriteTo emits. Fields
 * holding their default value (zero or an empty string) are skipped by writing, sizing, hashing
 * and merging, and unrecognised fields are kept in _unknownFields so they survive a round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace SELNEVO.FFC.Configuration.Format.Protobuf {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class Channel : pb::IMessage<Channel>
      , pb::IBufferMessage
      {
    /// <summary>
    /// Shared parser whose factory creates an empty Channel for each message it parses.
    /// </summary>
    private static readonly pb::MessageParser<Channel> _parser = new pb::MessageParser<Channel>(() => new Channel());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<Channel> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Picks the fifth message type in the reflection descriptor, so this index depends on where
      // Channel is declared in that file's message list.
      get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.AtlasFFCReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public Channel() {
    }

    /// <summary>
    /// Every field is a value type or an immutable string, so direct assignment is enough. The
    /// unknown-field set is cloned so the copy and the source do not share one mutable set.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public Channel(Channel other) : this() {
      id_ = other.id_;
      name_ = other.name_;
      interval_ = other.interval_;
      dataType_ = other.dataType_;
      dataSource_ = other.dataSource_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public Channel Clone() {
      return new Channel(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    private uint id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public uint Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 2;
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string Name {
      get { return name_; }
      set {
        // Null is rejected, so Name is never null, which lets GetHashCode, InternalWriteTo,
        // CalculateSize and MergeFrom read Name.Length without a check.
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "interval" field.</summary>
    public const int IntervalFieldNumber = 3;
    private ulong interval_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ulong Interval {
      get { return interval_; }
      set {
        interval_ = value;
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the Channel message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class Types {
      /// <summary>
      /// The numeric values are the enum numbers sent on the wire, and 0 (Unsigned8Bit) is the
      /// default that is never written.
      /// </summary>
      public enum DataType {
        [pbr::OriginalName("DATA_TYPE_UNSIGNED_8_BIT")] Unsigned8Bit = 0,
        [pbr::OriginalName("DATA_TYPE_SIGNED_8_BIT")] Signed8Bit = 1,
        [pbr::OriginalName("DATA_TYPE_UNSIGNED_16_BIT")] Unsigned16Bit = 2,
        [pbr::OriginalName("DATA_TYPE_SIGNED_16_BIT")] Signed16Bit = 3,
        [pbr::OriginalName("DATA_TYPE_UNSIGNED_32_BIT")] Unsigned32Bit = 4,
        [pbr::OriginalName("DATA_TYPE_SIGNED_32_BIT")] Signed32Bit = 5,
        [pbr::OriginalName("DATA_TYPE_FLOATING_POINT_32_BIT")] FloatingPoint32Bit = 6,
        [pbr::OriginalName("DATA_TYPE_TRIPLE_FLOATING_POINT_32_BIT")] TripleFloatingPoint32Bit = 7,
        [pbr::OriginalName("DATA_TYPE_DOUBLE_64_BIT")] Double64Bit = 8,
      }

      /// <summary>
      /// As with DataType, 0 (Periodic) is the default and is omitted from the output.
      /// </summary>
      public enum DataSource {
        [pbr::OriginalName("DATA_SOURCE_PERIODIC")] Periodic = 0,
        [pbr::OriginalName("DATA_SOURCE_ROW_DATA")] RowData = 1,
        [pbr::OriginalName("DATA_SOURCE_SYNCHRO")] Synchro = 2,
        [pbr::OriginalName("DATA_SOURCE_SAMPLED_PERIODIC")] SampledPeriodic = 3,
        [pbr::OriginalName("DATA_SOURCE_EVENT_DATA")] EventData = 4,
        [pbr::OriginalName("DATA_SOURCE_SCALAR_DATA")] ScalarData = 5,
        [pbr::OriginalName("DATA_SOURCE_CAN_DATA")] CanData = 6,
        [pbr::OriginalName("DATA_SOURCE_TIMESTAMPED_DATA")] TimestampedData = 7,
      }

    }
    #endregion

    /// <summary>Field number for the "data_type" field.</summary>
    public const int DataTypeFieldNumber = 4;
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataType dataType_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataType DataType {
      get { return dataType_; }
      set {
        dataType_ = value;
      }
    }

    /// <summary>Field number for the "data_source" field.</summary>
    public const int DataSourceFieldNumber = 5;
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataSource dataSource_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataSource DataSource {
      get { return dataSource_; }
      set {
        dataSource_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as Channel);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(Channel other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares each field in turn. The final static Equals call treats two null unknown-field
      // sets as equal.
      if (Id != other.Id) return false;
      if (Name != other.Name) return false;
      if (Interval != other.Interval) return false;
      if (DataType != other.DataType) return false;
      if (DataSource != other.DataSource) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields, so a message with all defaults and no
      // unknown fields hashes to 1.
      int hash = 1;
      if (Id != 0) hash ^= Id.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (Interval != 0UL) hash ^= Interval.GetHashCode();
      if (DataType != 0) hash ^= DataType.GetHashCode();
      if (DataSource != 0) hash ^= DataSource.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Id != 0) {
        // Each tag is the field number shifted left by three, ORed with the wire type. For
        // example, 8 is field 1 as a varint, 18 is field 2 length-delimited, and 24, 32 and 40 are
        // fields 3–5 as varints.
        output.WriteRawTag(8);
        output.WriteUInt32(Id);
      }
      if (Name.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Name);
      }
      if (Interval != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(Interval);
      }
      if (DataType != 0) {
        output.WriteRawTag(32);
        // Enums are written as their integer value, so an undefined value stored by the parser is
        // written back unchanged.
        output.WriteEnum((int) DataType);
      }
      if (DataSource != 0) {
        output.WriteRawTag(40);
        output.WriteEnum((int) DataSource);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (Id != 0) {
        // Each tag costs one byte because field numbers up to 15 fit in a single-byte tag. For
        // example, Id = 300 needs a two-byte varint, giving 3 bytes in total.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Id);
      }
      if (Name.Length != 0) {
        // ComputeStringSize includes the length prefix as well as the UTF-8 bytes, and the extra 1
        // covers the tag.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (Interval != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Interval);
      }
      if (DataType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) DataType);
      }
      if (DataSource != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) DataSource);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(Channel other) {
      if (other == null) {
        return;
      }
      // Only non-default values in other overwrite this message's values. For example, merging a
      // Channel with Id 0 into one with Id 7 leaves Id at 7, so a field cannot be reset to zero by
      // merging.
      if (other.Id != 0) {
        Id = other.Id;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.Interval != 0UL) {
        Interval = other.Interval;
      }
      if (other.DataType != 0) {
        DataType = other.DataType;
      }
      if (other.DataSource != 0) {
        DataSource = other.DataSource;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. If a field appears more
      // than once, the last value read wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not matched below is kept, including a known field number arriving with an
            // unexpected wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Id = input.ReadUInt32();
            break;
          }
          case 18: {
            Name = input.ReadString();
            break;
          }
          case 24: {
            Interval = input.ReadUInt64();
            break;
          }
          case 32: {
            // The integer is cast straight into the field, so a number with no matching member
            // (for example 9) is stored as is instead of being rejected.
            dataType_ = (global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataType) input.ReadEnum();
            break;
          }
          case 40: {
            dataSource_ = (global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataSource) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

}

#endregion


#endregion Designer generated code
