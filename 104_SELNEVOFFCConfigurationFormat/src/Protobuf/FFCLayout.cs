/*
 * Holds the protobuf message classes for an FFC layout: a root message with a string-keyed map of
 * applications and seven optional sections (metadata, parameters, channels, conversions, event
 * definitions, error definitions and source channel descriptions), each a nested message of its
 * own. Every class parses itself in InternalMergeFrom, which reads tags until the input ends,
 * dispatches each tag to its field and keeps unrecognized tags in an unknown-field set. Every
 * class writes itself in InternalWriteTo in field-number order, skipping unset fields.
 * CalculateSize must predict exactly those bytes, because a parent writes each child's length
 * before the child. Clone and the copy constructors deep-copy whole trees. MergeFrom(other)
 * overlays one instance on another by merging sub-messages, appending lists and overwriting
 * scalars that are not zero, and Equals and GetHashCode cover every field, including retained
 * unknown ones.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.FFC.Configuration.Format.Protobuf {
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  public sealed partial class FFCLayout : pb::IMessage<FFCLayout>, pb::IBufferMessage {
    /// <summary>
    /// Shared parser for the root message; its factory lambda creates a fresh empty FFCLayout for
    /// every parse, so layouts returned through Parser never share state with one another or with
    /// this static field.
    /// </summary>
    private static readonly pb::MessageParser<FFCLayout> _parser = new pb::MessageParser<FFCLayout>(() => new FFCLayout());
    /// <summary>
    /// Unrecognized fields read from the wire for the root message; null until the first such field
    /// arrives, and every null check below reads that as nothing to copy, hash, size or write.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Entry point for decoding a whole layout from bytes or streams; each parse starts from the
    /// empty instance the factory builds and fills it through InternalMergeFrom.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<FFCLayout> Parser { get { return _parser; } }

    /// <summary>
    /// Looks up the root message descriptor by position 0 in the file-level reflection descriptor;
    /// the nested classes below look themselves up by position in this descriptor's NestedTypes, so
    /// those positions must follow the declaration order recorded there.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.AtlasFFCReflection.Descriptor.MessageTypes[0]; }
    }

    /// <summary>
    /// Explicit interface member that lets code holding only an IMessage reference, such as
    /// JsonFormatter in ToString, reach the same static descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// An empty layout has every section null and an empty applications map; InternalWriteTo writes
    /// nothing for it and CalculateSize returns 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public FFCLayout() {
    }

    /// <summary>
    /// Deep copy: each section that is set is cloned, so edits made through the copy never reach
    /// the source. Sections that are unset stay null rather than becoming empty messages, which
    /// keeps presence, equality and size identical to the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public FFCLayout(FFCLayout other) : this() {
      metadata_ = other.metadata_ != null ? other.metadata_.Clone() : null;
      // The map is never null, so it is cloned without a test; the clone replaces the empty map
      // the field initializer created before this constructor body ran.
      applications_ = other.applications_.Clone();
      parameters_ = other.parameters_ != null ? other.parameters_.Clone() : null;
      channels_ = other.channels_ != null ? other.channels_.Clone() : null;
      conversions_ = other.conversions_ != null ? other.conversions_.Clone() : null;
      eventDefinitions_ = other.eventDefinitions_ != null ? other.eventDefinitions_.Clone() : null;
      errorDefinitions_ = other.errorDefinitions_ != null ? other.errorDefinitions_.Clone() : null;
      sourceChannelDescriptions_ = other.sourceChannelDescriptions_ != null ? other.sourceChannelDescriptions_.Clone() : null;
      // Unrecognized data is copied too, so a cloned layout re-serializes exactly the bytes the
      // source would, including fields this class cannot interpret.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Same result as the copy constructor, exposed so generic code can copy any message through
    /// one call without knowing its concrete type.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public FFCLayout Clone() {
      return new FFCLayout(this);
    }

    /// <summary>Field number for the "metadata" field.</summary>
    public const int MetadataFieldNumber = 1;
    /// <summary>
    /// Section for field 1, written under tag 10 = (1 &lt;&lt; 3) | 2, where 2 is the
    /// length-delimited wire type; null means absent and nothing is written for it.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Metadata metadata_;
    /// <summary>
    /// The setter stores the given instance as is and accepts null to clear the section; after
    /// assignment the caller and this layout refer to the same Metadata object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Metadata Metadata {
      get { return metadata_; }
      set {
        metadata_ = value;
      }
    }

    /// <summary>Field number for the "applications" field.</summary>
    public const int ApplicationsFieldNumber = 2;
    /// <summary>
    /// Map codec: each map entry is written as its own length-delimited sub-message under tag 18
    /// (field 2). Inside an entry the key uses tag 10 (field 1, string) and the value uses tag 18
    /// (field 2, message), so a map with three entries produces three separate tag-18 records on
    /// the wire.
    /// </summary>
    private static readonly pbc::MapField<string, Application>.Codec _map_applications_codec
        = new pbc::MapField<string, Application>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForMessage(18, Application.Parser), 18);
    /// <summary>
    /// Applications keyed by name; the field is readonly and never null, so callers change contents
    /// through the Applications getter instead of replacing the map.
    /// </summary>
    private readonly pbc::MapField<string, Application> applications_ = new pbc::MapField<string, Application>();
    /// <summary>
    /// Getter only: without a setter the map instance stays fixed for the life of the layout, and
    /// MergeFrom and parsing both add into this same instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::MapField<string, Application> Applications {
      get { return applications_; }
    }

    /// <summary>Field number for the "parameters" field.</summary>
    public const int ParametersFieldNumber = 3;
    /// <summary>
    /// Section for field 3, written under tag 26 = (3 &lt;&lt; 3) | 2; null leaves it absent on the
    /// wire.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters parameters_;
    /// <summary>
    /// Plain reference setter; assigning null removes the section from output, equality and hashing
    /// alike.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters Parameters {
      get { return parameters_; }
      set {
        parameters_ = value;
      }
    }

    /// <summary>Field number for the "channels" field.</summary>
    public const int ChannelsFieldNumber = 4;
    /// <summary>
    /// Section for field 4, tag 34 = (4 &lt;&lt; 3) | 2; null leaves it absent.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Channels channels_;
    /// <summary>
    /// Plain reference setter; a shared instance assigned here is written wherever it is also
    /// referenced.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Channels Channels {
      get { return channels_; }
      set {
        channels_ = value;
      }
    }

    /// <summary>Field number for the "conversions" field.</summary>
    public const int ConversionsFieldNumber = 5;
    /// <summary>
    /// Section for field 5, tag 42 = (5 &lt;&lt; 3) | 2; null leaves it absent.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions conversions_;
    /// <summary>
    /// Plain reference setter with no copying or validation; null clears the section.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions Conversions {
      get { return conversions_; }
      set {
        conversions_ = value;
      }
    }

    /// <summary>Field number for the "eventDefinitions" field.</summary>
    public const int EventDefinitionsFieldNumber = 6;
    /// <summary>
    /// Section for field 6, tag 50 = (6 &lt;&lt; 3) | 2; null leaves it absent.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions eventDefinitions_;
    /// <summary>
    /// Plain reference setter; null clears the section, and MergeFrom later creates a new one if
    /// other has this section.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions EventDefinitions {
      get { return eventDefinitions_; }
      set {
        eventDefinitions_ = value;
      }
    }

    /// <summary>Field number for the "errorDefinitions" field.</summary>
    public const int ErrorDefinitionsFieldNumber = 7;
    /// <summary>
    /// Section for field 7, tag 58 = (7 &lt;&lt; 3) | 2; null leaves it absent.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions errorDefinitions_;
    /// <summary>
    /// Plain reference setter; null clears the section.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions ErrorDefinitions {
      get { return errorDefinitions_; }
      set {
        errorDefinitions_ = value;
      }
    }

    /// <summary>Field number for the "sourceChannelDescriptions" field.</summary>
    public const int SourceChannelDescriptionsFieldNumber = 8;
    /// <summary>
    /// Section for field 8, tag 66 = (8 &lt;&lt; 3) | 2; null leaves it absent.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.SourceChannelDescriptions sourceChannelDescriptions_;
    /// <summary>
    /// Plain reference setter; null clears the section.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.SourceChannelDescriptions SourceChannelDescriptions {
      get { return sourceChannelDescriptions_; }
      set {
        sourceChannelDescriptions_ = value;
      }
    }

    /// <summary>
    /// The as-cast turns any argument that is not an FFCLayout, including null, into null, which
    /// the typed overload then rejects with false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as FFCLayout);
    }

    /// <summary>
    /// Value equality across the whole tree: sections compare through object.Equals, so two null
    /// sections match while a null section and an empty one do not. The map compares by its
    /// entries, and retained unknown fields must match as well.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(FFCLayout other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same reference short-cuts to true without walking the sections.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Metadata, other.Metadata)) return false;
      // MapField equality compares keys and values, independent of insertion order.
      if (!Applications.Equals(other.Applications)) return false;
      if (!object.Equals(Parameters, other.Parameters)) return false;
      if (!object.Equals(Channels, other.Channels)) return false;
      if (!object.Equals(Conversions, other.Conversions)) return false;
      if (!object.Equals(EventDefinitions, other.EventDefinitions)) return false;
      if (!object.Equals(ErrorDefinitions, other.ErrorDefinitions)) return false;
      if (!object.Equals(SourceChannelDescriptions, other.SourceChannelDescriptions)) return false;
      // object.Equals counts two null unknown-field sets as equal, so layouts without unrecognized
      // data compare on known fields alone.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each section that is present, skipping null ones so an
    /// unset section contributes nothing; two layouts that are Equal therefore produce the same
    /// hash.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (metadata_ != null) hash ^= Metadata.GetHashCode();
      // The map is always folded in because it is never null; an empty map still contributes its
      // own hash value.
      hash ^= Applications.GetHashCode();
      if (parameters_ != null) hash ^= Parameters.GetHashCode();
      if (channels_ != null) hash ^= Channels.GetHashCode();
      if (conversions_ != null) hash ^= Conversions.GetHashCode();
      if (eventDefinitions_ != null) hash ^= EventDefinitions.GetHashCode();
      if (errorDefinitions_ != null) hash ^= ErrorDefinitions.GetHashCode();
      if (sourceChannelDescriptions_ != null) hash ^= SourceChannelDescriptions.GetHashCode();
      // Unknown fields join the hash only when present, mirroring their role in Equals.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Renders the layout as diagnostic JSON through JsonFormatter; suited to logs and debugging,
    /// not to persisting data in place of the binary form.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Public write path for a CodedOutputStream; WriteRawMessage calls back into InternalWriteTo
    /// with a buffer-based WriteContext.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Writes fields in ascending field-number order: each present section as its one-byte tag
    /// followed by a length-prefixed body, the map as one tagged record per entry, then retained
    /// unknown fields last. A parser reading these bytes back assigns every tag to the same field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (metadata_ != null) {
        output.WriteRawTag(10);
        // WriteMessage first writes the section's length, which it takes from that section's
        // CalculateSize, and then the section body; a mismatch between the two methods would
        // corrupt everything after this point.
        output.WriteMessage(Metadata);
      }
      // The map writes its own tags through the codec, one tag 18 plus length per entry, so no raw
      // tag precedes it; an empty map writes nothing at all.
      applications_.WriteTo(ref output, _map_applications_codec);
      if (parameters_ != null) {
        // 26 = (3 << 3) | 2: field 3, length-delimited.
        output.WriteRawTag(26);
        output.WriteMessage(Parameters);
      }
      if (channels_ != null) {
        // 34 = (4 << 3) | 2: field 4, length-delimited.
        output.WriteRawTag(34);
        output.WriteMessage(Channels);
      }
      if (conversions_ != null) {
        // 42 = (5 << 3) | 2: field 5, length-delimited.
        output.WriteRawTag(42);
        output.WriteMessage(Conversions);
      }
      if (eventDefinitions_ != null) {
        // 50 = (6 << 3) | 2: field 6, length-delimited.
        output.WriteRawTag(50);
        output.WriteMessage(EventDefinitions);
      }
      if (errorDefinitions_ != null) {
        // 58 = (7 << 3) | 2: field 7, length-delimited.
        output.WriteRawTag(58);
        output.WriteMessage(ErrorDefinitions);
      }
      if (sourceChannelDescriptions_ != null) {
        // 66 = (8 << 3) | 2: field 8, length-delimited.
        output.WriteRawTag(66);
        output.WriteMessage(SourceChannelDescriptions);
      }
      // Unknown fields go after all known ones with their original tags, so reparsing stores them
      // back into _unknownFields unchanged.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Mirrors InternalWriteTo byte for byte: each present section costs one tag byte plus its
    /// varint length prefix plus its body. Example: a layout holding only an empty Metadata costs 1
    /// + 1 = 2 bytes (tag 10, length 0).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (metadata_ != null) {
        // The literal 1 is the tag size; every tag in this message is below 128 and so fits in a
        // single varint byte, while ComputeMessageSize adds the length prefix and body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Metadata);
      }
      // The codec's size already includes one tag byte and one length prefix per entry, so nothing
      // is added here for tags.
      size += applications_.CalculateSize(_map_applications_codec);
      if (parameters_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Parameters);
      }
      if (channels_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Channels);
      }
      if (conversions_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Conversions);
      }
      if (eventDefinitions_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(EventDefinitions);
      }
      if (errorDefinitions_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ErrorDefinitions);
      }
      if (sourceChannelDescriptions_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SourceChannelDescriptions);
      }
      if (_unknownFields != null) {
        // Unknown fields were kept together with their tags, so their stored size is added
        // unchanged.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overlays other onto this layout: a section set in other is merged into this one's section,
    /// created empty first if missing; sections absent from other leave this one's untouched; a
    /// null argument changes nothing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(FFCLayout other) {
      if (other == null) {
        return;
      }
      // Merging into a section created here, instead of assigning other's instance, keeps the two
      // layouts from sharing a mutable Metadata object.
      if (other.metadata_ != null) {
        if (metadata_ == null) {
          Metadata = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Metadata();
        }
        // Recursive merge: scalars inside Metadata follow that class's own rule of overwriting
        // only with values that are not zero.
        Metadata.MergeFrom(other.Metadata);
      }
      // Entries from other are stored one by one through the indexer, so an application name
      // already present is overwritten with the entry from other, as when parsing a repeated key.
      foreach (var entry in other.applications_) {
        applications_[entry.Key] = entry.Value;
      }
      // Same pattern as Metadata: create when missing, then merge field by field rather than
      // replace.
      if (other.parameters_ != null) {
        if (parameters_ == null) {
          Parameters = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters();
        }
        Parameters.MergeFrom(other.Parameters);
      }
      // Channels merge the same way; a channels section with only ChannelCount set in other
      // updates just that count here.
      if (other.channels_ != null) {
        if (channels_ == null) {
          Channels = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Channels();
        }
        Channels.MergeFrom(other.Channels);
      }
      // Conversions merge recursively, so their application group lists get appended rather than
      // replaced.
      if (other.conversions_ != null) {
        if (conversions_ == null) {
          Conversions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions();
        }
        Conversions.MergeFrom(other.Conversions);
      }
      // Event definitions merge recursively; their group list is appended as well.
      if (other.eventDefinitions_ != null) {
        if (eventDefinitions_ == null) {
          EventDefinitions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions();
        }
        EventDefinitions.MergeFrom(other.EventDefinitions);
      }
      // Error definitions merge recursively with the same append rule for groups.
      if (other.errorDefinitions_ != null) {
        if (errorDefinitions_ == null) {
          ErrorDefinitions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions();
        }
        ErrorDefinitions.MergeFrom(other.ErrorDefinitions);
      }
      // Source channel descriptions merge recursively; counts that are not zero overwrite and
      // references merge.
      if (other.sourceChannelDescriptions_ != null) {
        if (sourceChannelDescriptions_ == null) {
          SourceChannelDescriptions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.SourceChannelDescriptions();
        }
        SourceChannelDescriptions.MergeFrom(other.SourceChannelDescriptions);
      }
      // Combines the unknown-field sets of both layouts; this layout's set may be created here if
      // it was null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads from a CodedInputStream into this instance; existing contents are kept and merged with
    /// what is read, so call it on a new instance to get only the parsed data.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Reads tag after tag until ReadTag returns 0, which marks the end of the input or of the
    /// current length limit. A section tag met twice merges the second body into the first
    /// instance, since the null checks only create a section once.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Any tag not handled below, including a known field number sent with an unexpected wire
          // type, is stored verbatim in _unknownFields so it survives a parse and rewrite.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 10: field 1, the Metadata section.
          case 10: {
            if (metadata_ == null) {
              Metadata = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Metadata();
            }
            // ReadMessage reads the length prefix and limits the nested parse to that many bytes,
            // so Metadata's own loop stops at its end instead of consuming the rest of the layout.
            input.ReadMessage(Metadata);
            break;
          }
          case 18: {
            // Each tag-18 record holds one map entry; AddEntriesFrom reads the entry sub-message
            // and stores its value under its key.
            applications_.AddEntriesFrom(ref input, _map_applications_codec);
            break;
          }
          // Tag 26: field 3, the Parameters section.
          case 26: {
            if (parameters_ == null) {
              Parameters = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters();
            }
            input.ReadMessage(Parameters);
            break;
          }
          // Tag 34: field 4, the Channels section.
          case 34: {
            if (channels_ == null) {
              Channels = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Channels();
            }
            input.ReadMessage(Channels);
            break;
          }
          // Tag 42: field 5, the Conversions section.
          case 42: {
            if (conversions_ == null) {
              Conversions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions();
            }
            input.ReadMessage(Conversions);
            break;
          }
          // Tag 50: field 6, the EventDefinitions section.
          case 50: {
            if (eventDefinitions_ == null) {
              EventDefinitions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions();
            }
            input.ReadMessage(EventDefinitions);
            break;
          }
          // Tag 58: field 7, the ErrorDefinitions section.
          case 58: {
            if (errorDefinitions_ == null) {
              ErrorDefinitions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions();
            }
            input.ReadMessage(ErrorDefinitions);
            break;
          }
          // Tag 66: field 8, the SourceChannelDescriptions section.
          case 66: {
            if (sourceChannelDescriptions_ == null) {
              SourceChannelDescriptions = new global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.SourceChannelDescriptions();
            }
            input.ReadMessage(SourceChannelDescriptions);
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the FFCLayout message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      public sealed partial class Parameters : pb::IMessage<Parameters>, pb::IBufferMessage {
        /// <summary>
        /// Parser for the parameters section; like every parser in this hierarchy, it builds a new
        /// empty instance per parse.
        /// </summary>
        private static readonly pb::MessageParser<Parameters> _parser = new pb::MessageParser<Parameters>(() => new Parameters());
        /// <summary>
        /// Unrecognized fields of this section only, separate from the root's set and from those of
        /// its groups.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Parameters> Parser { get { return _parser; } }

        /// <summary>
        /// Position 0 among the root descriptor's nested types.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        /// <summary>
        /// Defaults: empty group list, no block or reference messages, and both counts 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Parameters() {
        }

        /// <summary>
        /// Deep copy: the group list is cloned with its elements, counts are copied by value, and
        /// each reference message that is set is cloned; unset ones stay null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Parameters(Parameters other) : this() {
          // The list is never null, so no test is needed before cloning it.
          applicationGroups_ = other.applicationGroups_.Clone();
          groupBlocks_ = other.groupBlocks_ != null ? other.groupBlocks_.Clone() : null;
          parameterBlocks_ = other.parameterBlocks_ != null ? other.parameterBlocks_.Clone() : null;
          groupCount_ = other.groupCount_;
          parameterCount_ = other.parameterCount_;
          identifierIndex_ = other.identifierIndex_ != null ? other.identifierIndex_.Clone() : null;
          identifierFilter_ = other.identifierFilter_ != null ? other.identifierFilter_.Clone() : null;
          identifierWithoutAppIndex_ = other.identifierWithoutAppIndex_ != null ? other.identifierWithoutAppIndex_.Clone() : null;
          identifierWithoutAppFilter_ = other.identifierWithoutAppFilter_ != null ? other.identifierWithoutAppFilter_.Clone() : null;
          nameIndex_ = other.nameIndex_ != null ? other.nameIndex_.Clone() : null;
          nameFilter_ = other.nameFilter_ != null ? other.nameFilter_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Parameters Clone() {
          return new Parameters(this);
        }

        /// <summary>Field number for the "applicationGroups" field.</summary>
        public const int ApplicationGroupsFieldNumber = 1;
        /// <summary>
        /// Element codec using tag 10 (field 1, length-delimited); each group is written as its own
        /// tagged, length-prefixed record, so ten groups produce ten tag-10 records.
        /// </summary>
        private static readonly pb::FieldCodec<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Types.ApplicationGroup> _repeated_applicationGroups_codec
            = pb::FieldCodec.ForMessage(10, global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Types.ApplicationGroup.Parser);
        /// <summary>
        /// Readonly and never null; callers add, remove and reorder groups through
        /// ApplicationGroups.
        /// </summary>
        private readonly pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Types.ApplicationGroup> applicationGroups_ = new pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Types.ApplicationGroup>();
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Types.ApplicationGroup> ApplicationGroups {
          get { return applicationGroups_; }
        }

        /// <summary>Field number for the "groupBlocks" field.</summary>
        public const int GroupBlocksFieldNumber = 2;
        /// <summary>
        /// Field 2, tag 18; null leaves the group block list absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockList groupBlocks_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockList GroupBlocks {
          get { return groupBlocks_; }
          set {
            groupBlocks_ = value;
          }
        }

        /// <summary>Field number for the "parameterBlocks" field.</summary>
        public const int ParameterBlocksFieldNumber = 3;
        /// <summary>
        /// Field 3, tag 26; null leaves the parameter block list absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockList parameterBlocks_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockList ParameterBlocks {
          get { return parameterBlocks_; }
          set {
            parameterBlocks_ = value;
          }
        }

        /// <summary>Field number for the "groupCount" field.</summary>
        public const int GroupCountFieldNumber = 4;
        /// <summary>
        /// Field 4, a varint under tag 32 = (4 &lt;&lt; 3) | 0. Zero is the unset value: a count of
        /// 0 is never written and an absent field reads back as 0, so 0 and absent cannot be told
        /// apart.
        /// </summary>
        private int groupCount_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int GroupCount {
          get { return groupCount_; }
          set {
            groupCount_ = value;
          }
        }

        /// <summary>Field number for the "parameterCount" field.</summary>
        public const int ParameterCountFieldNumber = 5;
        /// <summary>
        /// Field 5, a varint under tag 40 = (5 &lt;&lt; 3) | 0, with the same rule that 0 is never
        /// written.
        /// </summary>
        private int parameterCount_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int ParameterCount {
          get { return parameterCount_; }
          set {
            parameterCount_ = value;
          }
        }

        /// <summary>Field number for the "identifierIndex" field.</summary>
        public const int IdentifierIndexFieldNumber = 6;
        /// <summary>
        /// Field 6, tag 50; null leaves it absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef identifierIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef IdentifierIndex {
          get { return identifierIndex_; }
          set {
            identifierIndex_ = value;
          }
        }

        /// <summary>Field number for the "identifierFilter" field.</summary>
        public const int IdentifierFilterFieldNumber = 7;
        /// <summary>
        /// Field 7, tag 58; null leaves it absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef identifierFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef IdentifierFilter {
          get { return identifierFilter_; }
          set {
            identifierFilter_ = value;
          }
        }

        /// <summary>Field number for the "identifierWithoutAppIndex" field.</summary>
        public const int IdentifierWithoutAppIndexFieldNumber = 8;
        /// <summary>
        /// Field 8, tag 66; null leaves it absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef identifierWithoutAppIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef IdentifierWithoutAppIndex {
          get { return identifierWithoutAppIndex_; }
          set {
            identifierWithoutAppIndex_ = value;
          }
        }

        /// <summary>Field number for the "identifierWithoutAppFilter" field.</summary>
        public const int IdentifierWithoutAppFilterFieldNumber = 9;
        /// <summary>
        /// Field 9, tag 74; null leaves it absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef identifierWithoutAppFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef IdentifierWithoutAppFilter {
          get { return identifierWithoutAppFilter_; }
          set {
            identifierWithoutAppFilter_ = value;
          }
        }

        /// <summary>Field number for the "nameIndex" field.</summary>
        public const int NameIndexFieldNumber = 10;
        /// <summary>
        /// Field 10, tag 82 = (10 &lt;&lt; 3) | 2. The constant above this field is also reached by
        /// name from the nested ApplicationGroup writer.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef nameIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef NameIndex {
          get { return nameIndex_; }
          set {
            nameIndex_ = value;
          }
        }

        /// <summary>Field number for the "nameFilter" field.</summary>
        public const int NameFilterFieldNumber = 11;
        /// <summary>
        /// Field 11, tag 90 = (11 &lt;&lt; 3) | 2; still one tag byte, since field numbers up to 15
        /// keep tags below 128.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef nameFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef NameFilter {
          get { return nameFilter_; }
          set {
            nameFilter_ = value;
          }
        }

        /// <summary>
        /// Non-Parameters arguments, including null, become null and compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Parameters);
        }

        /// <summary>
        /// The list compares element by element in order, so the same groups in a different order
        /// are unequal; counts compare by value and references through object.Equals, with null
        /// only matching null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Parameters other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if(!applicationGroups_.Equals(other.applicationGroups_)) return false;
          if (!object.Equals(GroupBlocks, other.GroupBlocks)) return false;
          if (!object.Equals(ParameterBlocks, other.ParameterBlocks)) return false;
          if (GroupCount != other.GroupCount) return false;
          if (ParameterCount != other.ParameterCount) return false;
          if (!object.Equals(IdentifierIndex, other.IdentifierIndex)) return false;
          if (!object.Equals(IdentifierFilter, other.IdentifierFilter)) return false;
          if (!object.Equals(IdentifierWithoutAppIndex, other.IdentifierWithoutAppIndex)) return false;
          if (!object.Equals(IdentifierWithoutAppFilter, other.IdentifierWithoutAppFilter)) return false;
          if (!object.Equals(NameIndex, other.NameIndex)) return false;
          if (!object.Equals(NameFilter, other.NameFilter)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Counts join the hash only when not zero, matching the rule that 0 is the unset value;
        /// each present reference is folded in by XOR.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          // The list is always folded in; an empty list still contributes its own hash.
          hash ^= applicationGroups_.GetHashCode();
          if (groupBlocks_ != null) hash ^= GroupBlocks.GetHashCode();
          if (parameterBlocks_ != null) hash ^= ParameterBlocks.GetHashCode();
          if (GroupCount != 0) hash ^= GroupCount.GetHashCode();
          if (ParameterCount != 0) hash ^= ParameterCount.GetHashCode();
          if (identifierIndex_ != null) hash ^= IdentifierIndex.GetHashCode();
          if (identifierFilter_ != null) hash ^= IdentifierFilter.GetHashCode();
          if (identifierWithoutAppIndex_ != null) hash ^= IdentifierWithoutAppIndex.GetHashCode();
          if (identifierWithoutAppFilter_ != null) hash ^= IdentifierWithoutAppFilter.GetHashCode();
          if (nameIndex_ != null) hash ^= NameIndex.GetHashCode();
          if (nameFilter_ != null) hash ^= NameFilter.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// Hands the stream to WriteRawMessage, which calls InternalWriteTo below.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }
        /// <summary>
        /// Writes the group list first as tag-10 records, then the remaining fields in number
        /// order, each skipped when null or 0, and unknown fields last.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          applicationGroups_.WriteTo(ref output, _repeated_applicationGroups_codec);
          if (groupBlocks_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(GroupBlocks);
          }
          if (parameterBlocks_ != null) {
            output.WriteRawTag(26);
            output.WriteMessage(ParameterBlocks);
          }
          // Skipped at 0; a negative count is still written, and as an int32 varint it takes 10
          // bytes.
          if (GroupCount != 0) {
            output.WriteRawTag(32);
            // Example: GroupCount 3 writes the two bytes 32, 3.
            output.WriteInt32(GroupCount);
          }
          if (ParameterCount != 0) {
            output.WriteRawTag(40);
            output.WriteInt32(ParameterCount);
          }
          if (identifierIndex_ != null) {
            output.WriteRawTag(50);
            output.WriteMessage(IdentifierIndex);
          }
          if (identifierFilter_ != null) {
            output.WriteRawTag(58);
            output.WriteMessage(IdentifierFilter);
          }
          if (identifierWithoutAppIndex_ != null) {
            output.WriteRawTag(66);
            output.WriteMessage(IdentifierWithoutAppIndex);
          }
          if (identifierWithoutAppFilter_ != null) {
            output.WriteRawTag(74);
            output.WriteMessage(IdentifierWithoutAppFilter);
          }
          if (nameIndex_ != null) {
            output.WriteRawTag(82);
            output.WriteMessage(NameIndex);
          }
          if (nameFilter_ != null) {
            output.WriteRawTag(90);
            output.WriteMessage(NameFilter);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        /// <summary>
        /// Must equal the bytes InternalWriteTo produces, since the parent layout's length prefix
        /// for this section is taken from it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          // Covers one tag byte, one length prefix and one body per group.
          size += applicationGroups_.CalculateSize(_repeated_applicationGroups_codec);
          if (groupBlocks_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupBlocks);
          }
          if (parameterBlocks_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ParameterBlocks);
          }
          if (GroupCount != 0) {
            // ComputeInt32Size gives 1 byte for 0 to 127 and more for larger values; e.g.
            // GroupCount 300 costs 1 + 2 = 3 bytes, and any negative count costs 1 + 10.
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(GroupCount);
          }
          if (ParameterCount != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(ParameterCount);
          }
          if (identifierIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(IdentifierIndex);
          }
          if (identifierFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(IdentifierFilter);
          }
          if (identifierWithoutAppIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(IdentifierWithoutAppIndex);
          }
          if (identifierWithoutAppFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(IdentifierWithoutAppFilter);
          }
          if (nameIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(NameIndex);
          }
          if (nameFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(NameFilter);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Overlays other onto this section; null other changes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Parameters other) {
          if (other == null) {
            return;
          }
          // Other's groups are appended after this section's own, not matched by name, so merging
          // the same section twice leaves every group listed twice.
          applicationGroups_.Add(other.applicationGroups_);
          if (other.groupBlocks_ != null) {
            if (groupBlocks_ == null) {
              GroupBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
            }
            // BlockList merges recursively into the instance this section owns, created empty
            // above if needed.
            GroupBlocks.MergeFrom(other.GroupBlocks);
          }
          if (other.parameterBlocks_ != null) {
            if (parameterBlocks_ == null) {
              ParameterBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
            }
            ParameterBlocks.MergeFrom(other.ParameterBlocks);
          }
          // Counts overwrite only when other's is not zero: this 5 merged with other 0 keeps 5,
          // while other 7 gives 7.
          if (other.GroupCount != 0) {
            GroupCount = other.GroupCount;
          }
          if (other.ParameterCount != 0) {
            ParameterCount = other.ParameterCount;
          }
          // Each reference set in other merges into this section's reference, created empty first
          // when missing; references absent from other leave this section's unchanged.
          if (other.identifierIndex_ != null) {
            if (identifierIndex_ == null) {
              IdentifierIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            IdentifierIndex.MergeFrom(other.IdentifierIndex);
          }
          if (other.identifierFilter_ != null) {
            if (identifierFilter_ == null) {
              IdentifierFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            IdentifierFilter.MergeFrom(other.IdentifierFilter);
          }
          if (other.identifierWithoutAppIndex_ != null) {
            if (identifierWithoutAppIndex_ == null) {
              IdentifierWithoutAppIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            IdentifierWithoutAppIndex.MergeFrom(other.IdentifierWithoutAppIndex);
          }
          if (other.identifierWithoutAppFilter_ != null) {
            if (identifierWithoutAppFilter_ == null) {
              IdentifierWithoutAppFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            IdentifierWithoutAppFilter.MergeFrom(other.IdentifierWithoutAppFilter);
          }
          if (other.nameIndex_ != null) {
            if (nameIndex_ == null) {
              NameIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            NameIndex.MergeFrom(other.NameIndex);
          }
          if (other.nameFilter_ != null) {
            if (nameFilter_ == null) {
              NameFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            NameFilter.MergeFrom(other.NameFilter);
          }
          // Combines both sections' unknown-field sets.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from a CodedInputStream into this section, keeping what it already holds.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }
        /// <summary>
        /// Reads until ReadTag returns 0; scalar tags met twice keep the last value, while message
        /// tags met twice merge into one instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              // Tags not listed, such as any field number above 11, are retained as unknown
              // fields.
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                // Each tag-10 record holds one group, parsed and appended, so groups keep their
                // order on the wire.
                applicationGroups_.AddEntriesFrom(ref input, _repeated_applicationGroups_codec);
                break;
              }
              case 18: {
                if (groupBlocks_ == null) {
                  GroupBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
                }
                // Reads the length-prefixed body into the existing block list, or into a new one
                // created just above.
                input.ReadMessage(GroupBlocks);
                break;
              }
              case 26: {
                if (parameterBlocks_ == null) {
                  ParameterBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
                }
                input.ReadMessage(ParameterBlocks);
                break;
              }
              case 32: {
                // A repeated tag 32 overwrites the earlier count; the last value wins.
                GroupCount = input.ReadInt32();
                break;
              }
              case 40: {
                // A repeated tag 40 likewise keeps only the last parameter count.
                ParameterCount = input.ReadInt32();
                break;
              }
              case 50: {
                if (identifierIndex_ == null) {
                  IdentifierIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 50 merges into IdentifierIndex.
                input.ReadMessage(IdentifierIndex);
                break;
              }
              case 58: {
                if (identifierFilter_ == null) {
                  IdentifierFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 58 merges into IdentifierFilter.
                input.ReadMessage(IdentifierFilter);
                break;
              }
              case 66: {
                if (identifierWithoutAppIndex_ == null) {
                  IdentifierWithoutAppIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 66 merges into IdentifierWithoutAppIndex.
                input.ReadMessage(IdentifierWithoutAppIndex);
                break;
              }
              case 74: {
                if (identifierWithoutAppFilter_ == null) {
                  IdentifierWithoutAppFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 74 merges into IdentifierWithoutAppFilter.
                input.ReadMessage(IdentifierWithoutAppFilter);
                break;
              }
              case 82: {
                if (nameIndex_ == null) {
                  NameIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 82 merges into NameIndex.
                input.ReadMessage(NameIndex);
                break;
              }
              case 90: {
                if (nameFilter_ == null) {
                  NameFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 90 merges into NameFilter.
                input.ReadMessage(NameFilter);
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the Parameters message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGenerated]
          public sealed partial class ApplicationGroup : pb::IMessage<ApplicationGroup>, pb::IBufferMessage {
            /// <summary>
            /// Parser for one group element of Parameters.ApplicationGroups; the repeated field
            /// codec in Parameters calls it once per tag-10 record.
            /// </summary>
            private static readonly pb::MessageParser<ApplicationGroup> _parser = new pb::MessageParser<ApplicationGroup>(() => new ApplicationGroup());
            /// <summary>
            /// Unrecognized fields of this group only.
            /// </summary>
            private pb::UnknownFieldSet _unknownFields;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pb::MessageParser<ApplicationGroup> Parser { get { return _parser; } }

            /// <summary>
            /// Position 0 among the nested types of the Parameters descriptor.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pbr::MessageDescriptor Descriptor {
              get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Descriptor.NestedTypes[0]; }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            pbr::MessageDescriptor pb::IMessage.Descriptor {
              get { return Descriptor; }
            }

            /// <summary>
            /// Defaults: empty name and all five reference messages null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup() {
            }

            /// <summary>
            /// Copy constructor: the name string is immutable and can be shared, while each
            /// reference message that is set is cloned so the copy owns its own instances.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup(ApplicationGroup other) : this() {
              name_ = other.name_;
              rootGroup_ = other.rootGroup_ != null ? other.rootGroup_.Clone() : null;
              allParameters_ = other.allParameters_ != null ? other.allParameters_.Clone() : null;
              standardParameters_ = other.standardParameters_ != null ? other.standardParameters_.Clone() : null;
              standardErrorParameters_ = other.standardErrorParameters_ != null ? other.standardErrorParameters_.Clone() : null;
              virtualParameters_ = other.virtualParameters_ != null ? other.virtualParameters_.Clone() : null;
              _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
            }

            /// <summary>
            /// Returns a deep copy through the copy constructor; the repeated field in Parameters
            /// relies on this when the whole section is cloned.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup Clone() {
              return new ApplicationGroup(this);
            }

            /// <summary>Field number for the "name" field.</summary>
            public const int NameFieldNumber = 1;
            /// <summary>
            /// Starts as the empty string and never becomes null; the empty string is the unset
            /// value and is never written.
            /// </summary>
            private string name_ = "";
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public string Name {
              get { return name_; }
              set {
                // CheckNotNull throws ArgumentNullException for null, so Name can never hold null;
                // assign "" to clear it.
                name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
              }
            }

            /// <summary>Field number for the "rootGroup" field.</summary>
            public const int RootGroupFieldNumber = 2;
            /// <summary>
            /// Field 2, tag 18; holds a RecordRef, null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.RecordRef rootGroup_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.RecordRef RootGroup {
              get { return rootGroup_; }
              set {
                rootGroup_ = value;
              }
            }

            /// <summary>Field number for the "allParameters" field.</summary>
            public const int AllParametersFieldNumber = 3;
            /// <summary>
            /// Field 3, tag 26; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion allParameters_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion AllParameters {
              get { return allParameters_; }
              set {
                allParameters_ = value;
              }
            }

            /// <summary>Field number for the "standardParameters" field.</summary>
            public const int StandardParametersFieldNumber = 4;
            /// <summary>
            /// Field 4, tag 34; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion standardParameters_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion StandardParameters {
              get { return standardParameters_; }
              set {
                standardParameters_ = value;
              }
            }

            /// <summary>Field number for the "standardErrorParameters" field.</summary>
            public const int StandardErrorParametersFieldNumber = 5;
            /// <summary>
            /// Field 5, tag 42; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion standardErrorParameters_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion StandardErrorParameters {
              get { return standardErrorParameters_; }
              set {
                standardErrorParameters_ = value;
              }
            }

            /// <summary>Field number for the "virtualParameters" field.</summary>
            public const int VirtualParametersFieldNumber = 6;
            /// <summary>
            /// Field 6, tag 50; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion virtualParameters_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion VirtualParameters {
              get { return virtualParameters_; }
              set {
                virtualParameters_ = value;
              }
            }

            /// <summary>
            /// Any argument that is not an ApplicationGroup of this nested type becomes null and
            /// compares unequal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override bool Equals(object other) {
              return Equals(other as ApplicationGroup);
            }

            /// <summary>
            /// Names compare with ordinal, case-sensitive string equality, and the reference
            /// messages compare through object.Equals, with null only matching null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool Equals(ApplicationGroup other) {
              if (ReferenceEquals(other, null)) {
                return false;
              }
              if (ReferenceEquals(other, this)) {
                return true;
              }
              if (Name != other.Name) return false;
              if (!object.Equals(RootGroup, other.RootGroup)) return false;
              if (!object.Equals(AllParameters, other.AllParameters)) return false;
              if (!object.Equals(StandardParameters, other.StandardParameters)) return false;
              if (!object.Equals(StandardErrorParameters, other.StandardErrorParameters)) return false;
              if (!object.Equals(VirtualParameters, other.VirtualParameters)) return false;
              return Equals(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// An empty name is left out of the hash, matching its role as the unset value; present
            /// references are XORed in.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override int GetHashCode() {
              int hash = 1;
              if (Name.Length != 0) hash ^= Name.GetHashCode();
              if (rootGroup_ != null) hash ^= RootGroup.GetHashCode();
              if (allParameters_ != null) hash ^= AllParameters.GetHashCode();
              if (standardParameters_ != null) hash ^= StandardParameters.GetHashCode();
              if (standardErrorParameters_ != null) hash ^= StandardErrorParameters.GetHashCode();
              if (virtualParameters_ != null) hash ^= VirtualParameters.GetHashCode();
              if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
              }
              return hash;
            }

            /// <summary>
            /// Diagnostic JSON for one group, convenient when tracing a single element.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override string ToString() {
              return pb::JsonFormatter.ToDiagnosticString(this);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void WriteTo(pb::CodedOutputStream output) {
              output.WriteRawMessage(this);
            }
            /// <summary>
            /// Writes fields in number order, skipping an empty name and null references, with
            /// unknown fields last.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
              if (Name.Length != 0) {
                // NameIndexFieldNumber resolves to the constant of the enclosing Parameters class,
                // 10, which is also the tag field 1 needs as a length-delimited string: (1 << 3) |
                // 2 = 10, the same tag case 10 below expects. Changing that constant therefore
                // changes the tag written here.
                output.WriteRawTag(NameIndexFieldNumber);
                // WriteString writes the UTF-8 byte length as a varint and then the bytes.
                output.WriteString(Name);
              }
              if (rootGroup_ != null) {
                // 18 = (2 << 3) | 2: field 2, length-delimited.
                output.WriteRawTag(18);
                output.WriteMessage(RootGroup);
              }
              if (allParameters_ != null) {
                output.WriteRawTag(26);
                output.WriteMessage(AllParameters);
              }
              if (standardParameters_ != null) {
                output.WriteRawTag(34);
                output.WriteMessage(StandardParameters);
              }
              if (standardErrorParameters_ != null) {
                output.WriteRawTag(42);
                output.WriteMessage(StandardErrorParameters);
              }
              if (virtualParameters_ != null) {
                output.WriteRawTag(50);
                output.WriteMessage(VirtualParameters);
              }
              if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
              }
            }

            /// <summary>
            /// Matches InternalWriteTo so the Parameters list can size each group's length prefix.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public int CalculateSize() {
              int size = 0;
              if (Name.Length != 0) {
                // ComputeStringSize counts the UTF-8 bytes plus their length prefix; e.g. the name
                // "AB" costs 1 + 1 + 2 = 4 bytes.
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
              }
              if (rootGroup_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(RootGroup);
              }
              if (allParameters_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(AllParameters);
              }
              if (standardParameters_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(StandardParameters);
              }
              if (standardErrorParameters_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(StandardErrorParameters);
              }
              if (virtualParameters_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(VirtualParameters);
              }
              if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
              }
              return size;
            }

            /// <summary>
            /// Overlays other onto this group; null other changes nothing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(ApplicationGroup other) {
              if (other == null) {
                return;
              }
              // A name that is not empty in other replaces this one; an empty name leaves it, so a
              // merge can never clear the name.
              if (other.Name.Length != 0) {
                Name = other.Name;
              }
              // Each reference set in other merges into this group's reference, created empty
              // first when missing.
              if (other.rootGroup_ != null) {
                if (rootGroup_ == null) {
                  RootGroup = new global::SELNEVO.FFC.Protobuf.RecordRef();
                }
                RootGroup.MergeFrom(other.RootGroup);
              }
              if (other.allParameters_ != null) {
                if (allParameters_ == null) {
                  AllParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                AllParameters.MergeFrom(other.AllParameters);
              }
              if (other.standardParameters_ != null) {
                if (standardParameters_ == null) {
                  StandardParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                StandardParameters.MergeFrom(other.StandardParameters);
              }
              if (other.standardErrorParameters_ != null) {
                if (standardErrorParameters_ == null) {
                  StandardErrorParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                StandardErrorParameters.MergeFrom(other.StandardErrorParameters);
              }
              if (other.virtualParameters_ != null) {
                if (virtualParameters_ == null) {
                  VirtualParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                VirtualParameters.MergeFrom(other.VirtualParameters);
              }
              // Combines both groups' unknown-field sets.
              _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// Reads from a CodedInputStream into this group.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(pb::CodedInputStream input) {
              input.ReadRawMessage(this);
            }
            /// <summary>
            /// Reads until ReadTag returns 0, which for a group nested in Parameters happens at the
            /// end of its length-limited record.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
              uint tag;
              while ((tag = input.ReadTag()) != 0) {
                switch(tag) {
                  default:
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                  case 10: {
                    // ReadString decodes UTF-8; a repeated tag 10 replaces the name, the last one
                    // winning.
                    Name = input.ReadString();
                    break;
                  }
                  case 18: {
                    if (rootGroup_ == null) {
                      RootGroup = new global::SELNEVO.FFC.Protobuf.RecordRef();
                    }
                    // Tag 18 merges into RootGroup.
                    input.ReadMessage(RootGroup);
                    break;
                  }
                  case 26: {
                    if (allParameters_ == null) {
                      AllParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 26 merges into AllParameters.
                    input.ReadMessage(AllParameters);
                    break;
                  }
                  case 34: {
                    if (standardParameters_ == null) {
                      StandardParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 34 merges into StandardParameters.
                    input.ReadMessage(StandardParameters);
                    break;
                  }
                  case 42: {
                    if (standardErrorParameters_ == null) {
                      StandardErrorParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 42 merges into StandardErrorParameters.
                    input.ReadMessage(StandardErrorParameters);
                    break;
                  }
                  case 50: {
                    if (virtualParameters_ == null) {
                      VirtualParameters = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 50 merges into VirtualParameters.
                    input.ReadMessage(VirtualParameters);
                    break;
                  }
                }
              }
            }

          }

        }
        #endregion

      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      public sealed partial class Channels : pb::IMessage<Channels>, pb::IBufferMessage {
        /// <summary>
        /// Parser for the channels section.
        /// </summary>
        private static readonly pb::MessageParser<Channels> _parser = new pb::MessageParser<Channels>(() => new Channels());
        /// <summary>
        /// Unrecognized fields of the channels section.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Channels> Parser { get { return _parser; } }

        /// <summary>
        /// Position 1 among the root descriptor's nested types.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Descriptor.NestedTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        /// <summary>
        /// Defaults: no blocks or references, and both numeric fields 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Channels() {
        }

        /// <summary>
        /// Copy constructor: numeric fields copy by value; set messages are cloned, unset ones stay
        /// null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Channels(Channels other) : this() {
          channelBlocks_ = other.channelBlocks_ != null ? other.channelBlocks_.Clone() : null;
          channelCount_ = other.channelCount_;
          firstChannelId_ = other.firstChannelId_;
          channelRefs_ = other.channelRefs_ != null ? other.channelRefs_.Clone() : null;
          dataSourceIndex_ = other.dataSourceIndex_ != null ? other.dataSourceIndex_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Channels Clone() {
          return new Channels(this);
        }

        /// <summary>Field number for the "channelBlocks" field.</summary>
        public const int ChannelBlocksFieldNumber = 1;
        /// <summary>
        /// Field 1, tag 10; null leaves the channel block list absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockList channelBlocks_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockList ChannelBlocks {
          get { return channelBlocks_; }
          set {
            channelBlocks_ = value;
          }
        }

        /// <summary>Field number for the "channelCount" field.</summary>
        public const int ChannelCountFieldNumber = 2;
        /// <summary>
        /// Field 2, a varint under tag 16 = (2 &lt;&lt; 3) | 0; 0 is never written.
        /// </summary>
        private int channelCount_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int ChannelCount {
          get { return channelCount_; }
          set {
            channelCount_ = value;
          }
        }

        /// <summary>Field number for the "firstChannelId" field.</summary>
        public const int FirstChannelIdFieldNumber = 3;
        /// <summary>
        /// Field 3, an unsigned varint under tag 24 = (3 &lt;&lt; 3) | 0. It is written with
        /// WriteUInt32, so even the largest value, 4294967295, takes 5 bytes at most, and 0 is
        /// never written.
        /// </summary>
        private uint firstChannelId_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint FirstChannelId {
          get { return firstChannelId_; }
          set {
            firstChannelId_ = value;
          }
        }

        /// <summary>Field number for the "channelRefs" field.</summary>
        public const int ChannelRefsFieldNumber = 4;
        /// <summary>
        /// Field 4, tag 34, holding RecordRefs; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.RecordRefs channelRefs_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.RecordRefs ChannelRefs {
          get { return channelRefs_; }
          set {
            channelRefs_ = value;
          }
        }

        /// <summary>Field number for the "dataSourceIndex" field.</summary>
        public const int DataSourceIndexFieldNumber = 5;
        /// <summary>
        /// Field 5, tag 42; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef dataSourceIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef DataSourceIndex {
          get { return dataSourceIndex_; }
          set {
            dataSourceIndex_ = value;
          }
        }

        /// <summary>
        /// Non-Channels arguments, including null, compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Channels);
        }

        /// <summary>
        /// Numeric fields compare by value and messages through object.Equals, with unknown fields
        /// compared last.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Channels other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (!object.Equals(ChannelBlocks, other.ChannelBlocks)) return false;
          if (ChannelCount != other.ChannelCount) return false;
          if (FirstChannelId != other.FirstChannelId) return false;
          if (!object.Equals(ChannelRefs, other.ChannelRefs)) return false;
          if (!object.Equals(DataSourceIndex, other.DataSourceIndex)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Numeric fields enter the hash only when not zero; null messages are skipped.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (channelBlocks_ != null) hash ^= ChannelBlocks.GetHashCode();
          if (ChannelCount != 0) hash ^= ChannelCount.GetHashCode();
          if (FirstChannelId != 0) hash ^= FirstChannelId.GetHashCode();
          if (channelRefs_ != null) hash ^= ChannelRefs.GetHashCode();
          if (dataSourceIndex_ != null) hash ^= DataSourceIndex.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        /// <summary>
        /// Diagnostic JSON of the channels section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }
        /// <summary>
        /// Writes fields 1 to 5 in order, each skipped when null or 0, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (channelBlocks_ != null) {
            output.WriteRawTag(10);
            output.WriteMessage(ChannelBlocks);
          }
          if (ChannelCount != 0) {
            output.WriteRawTag(16);
            // An int32 varint: negative channel counts are still written and take 10 bytes.
            output.WriteInt32(ChannelCount);
          }
          if (FirstChannelId != 0) {
            output.WriteRawTag(24);
            // Example: FirstChannelId 1 writes the bytes 24, 1.
            output.WriteUInt32(FirstChannelId);
          }
          if (channelRefs_ != null) {
            output.WriteRawTag(34);
            output.WriteMessage(ChannelRefs);
          }
          if (dataSourceIndex_ != null) {
            output.WriteRawTag(42);
            output.WriteMessage(DataSourceIndex);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        /// <summary>
        /// Must match InternalWriteTo byte for byte, since the root's length prefix for this
        /// section comes from it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (channelBlocks_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ChannelBlocks);
          }
          if (ChannelCount != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(ChannelCount);
          }
          if (FirstChannelId != 0) {
            // ComputeUInt32Size: 0 to 127 take 1 byte and 128 takes 2, so FirstChannelId 128 costs
            // 3 bytes in total.
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(FirstChannelId);
          }
          if (channelRefs_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ChannelRefs);
          }
          if (dataSourceIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(DataSourceIndex);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Overlays other onto this section; null other changes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Channels other) {
          if (other == null) {
            return;
          }
          // The block list merges into this section's own instance, created empty first when
          // missing.
          if (other.channelBlocks_ != null) {
            if (channelBlocks_ == null) {
              ChannelBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
            }
            ChannelBlocks.MergeFrom(other.ChannelBlocks);
          }
          // Overwrites only with a count that is not zero: this 12 merged with other 0 keeps 12.
          if (other.ChannelCount != 0) {
            ChannelCount = other.ChannelCount;
          }
          // The same rule applies to FirstChannelId, so a merge cannot reset it to 0.
          if (other.FirstChannelId != 0) {
            FirstChannelId = other.FirstChannelId;
          }
          // References merge recursively rather than replace.
          if (other.channelRefs_ != null) {
            if (channelRefs_ == null) {
              ChannelRefs = new global::SELNEVO.FFC.Protobuf.RecordRefs();
            }
            ChannelRefs.MergeFrom(other.ChannelRefs);
          }
          if (other.dataSourceIndex_ != null) {
            if (dataSourceIndex_ == null) {
              DataSourceIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            DataSourceIndex.MergeFrom(other.DataSourceIndex);
          }
          // Combines both sections' unknown-field sets.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from a CodedInputStream into this section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }
        /// <summary>
        /// Reads until ReadTag returns 0; scalar tags met twice keep the last value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                if (channelBlocks_ == null) {
                  ChannelBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
                }
                input.ReadMessage(ChannelBlocks);
                break;
              }
              case 16: {
                // Last tag 16 wins.
                ChannelCount = input.ReadInt32();
                break;
              }
              case 24: {
                // ReadUInt32 pairs with WriteUInt32 above; a value read from a wider varint keeps
                // its low 32 bits.
                FirstChannelId = input.ReadUInt32();
                break;
              }
              case 34: {
                if (channelRefs_ == null) {
                  ChannelRefs = new global::SELNEVO.FFC.Protobuf.RecordRefs();
                }
                // Tag 34 merges into ChannelRefs.
                input.ReadMessage(ChannelRefs);
                break;
              }
              case 42: {
                if (dataSourceIndex_ == null) {
                  DataSourceIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 42 merges into DataSourceIndex.
                input.ReadMessage(DataSourceIndex);
                break;
              }
            }
          }
        }

      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      public sealed partial class Conversions : pb::IMessage<Conversions>, pb::IBufferMessage {
        /// <summary>
        /// Parser for the conversions section.
        /// </summary>
        private static readonly pb::MessageParser<Conversions> _parser = new pb::MessageParser<Conversions>(() => new Conversions());
        /// <summary>
        /// Unrecognized fields of the conversions section.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Conversions> Parser { get { return _parser; } }

        /// <summary>
        /// Position 2 among the root descriptor's nested types.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Descriptor.NestedTypes[2]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        /// <summary>
        /// Defaults: empty group list, no blocks or references, and a count of 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Conversions() {
        }

        /// <summary>
        /// Copy constructor: the group list is cloned with its elements and each set reference
        /// cloned.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Conversions(Conversions other) : this() {
          applicationGroups_ = other.applicationGroups_.Clone();
          conversionBlocks_ = other.conversionBlocks_ != null ? other.conversionBlocks_.Clone() : null;
          conversionCount_ = other.conversionCount_;
          nameIndex_ = other.nameIndex_ != null ? other.nameIndex_.Clone() : null;
          nameFilter_ = other.nameFilter_ != null ? other.nameFilter_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Conversions Clone() {
          return new Conversions(this);
        }

        /// <summary>Field number for the "applicationGroups" field.</summary>
        public const int ApplicationGroupsFieldNumber = 1;
        /// <summary>
        /// Element codec for the conversion groups under tag 10, one length-prefixed record per
        /// group.
        /// </summary>
        private static readonly pb::FieldCodec<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Types.ApplicationGroup> _repeated_applicationGroups_codec
            = pb::FieldCodec.ForMessage(10, global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Types.ApplicationGroup.Parser);
        /// <summary>
        /// Readonly and never null; edits go through ApplicationGroups.
        /// </summary>
        private readonly pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Types.ApplicationGroup> applicationGroups_ = new pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Types.ApplicationGroup>();
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Types.ApplicationGroup> ApplicationGroups {
          get { return applicationGroups_; }
        }

        /// <summary>Field number for the "conversionBlocks" field.</summary>
        public const int ConversionBlocksFieldNumber = 2;
        /// <summary>
        /// Field 2, tag 18; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockList conversionBlocks_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockList ConversionBlocks {
          get { return conversionBlocks_; }
          set {
            conversionBlocks_ = value;
          }
        }

        /// <summary>Field number for the "conversionCount" field.</summary>
        public const int ConversionCountFieldNumber = 3;
        /// <summary>
        /// Field 3, a varint under tag 24; 0 is never written.
        /// </summary>
        private int conversionCount_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int ConversionCount {
          get { return conversionCount_; }
          set {
            conversionCount_ = value;
          }
        }

        /// <summary>Field number for the "nameIndex" field.</summary>
        public const int NameIndexFieldNumber = 7;
        /// <summary>
        /// Field 7, tag 58 = (7 &lt;&lt; 3) | 2. This class handles no fields 4 to 6, so tags 34,
        /// 42 and 50 met while parsing go to unknown fields.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef nameIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef NameIndex {
          get { return nameIndex_; }
          set {
            nameIndex_ = value;
          }
        }

        /// <summary>Field number for the "nameFilter" field.</summary>
        public const int NameFilterFieldNumber = 8;
        /// <summary>
        /// Field 8, tag 66; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef nameFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef NameFilter {
          get { return nameFilter_; }
          set {
            nameFilter_ = value;
          }
        }

        /// <summary>
        /// Non-Conversions arguments, including null, compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Conversions);
        }

        /// <summary>
        /// The group list compares element by element in order; the count by value; references
        /// through object.Equals.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Conversions other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if(!applicationGroups_.Equals(other.applicationGroups_)) return false;
          if (!object.Equals(ConversionBlocks, other.ConversionBlocks)) return false;
          if (ConversionCount != other.ConversionCount) return false;
          if (!object.Equals(NameIndex, other.NameIndex)) return false;
          if (!object.Equals(NameFilter, other.NameFilter)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// The list always joins the hash; the count only when not zero, and references only when
        /// set.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          hash ^= applicationGroups_.GetHashCode();
          if (conversionBlocks_ != null) hash ^= ConversionBlocks.GetHashCode();
          if (ConversionCount != 0) hash ^= ConversionCount.GetHashCode();
          if (nameIndex_ != null) hash ^= NameIndex.GetHashCode();
          if (nameFilter_ != null) hash ^= NameFilter.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        /// <summary>
        /// Diagnostic JSON of the conversions section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }
        /// <summary>
        /// Group records first, then fields 2, 3, 7 and 8 in number order, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          applicationGroups_.WriteTo(ref output, _repeated_applicationGroups_codec);
          if (conversionBlocks_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(ConversionBlocks);
          }
          if (ConversionCount != 0) {
            output.WriteRawTag(24);
            // Example: ConversionCount 2 writes the bytes 24, 2.
            output.WriteInt32(ConversionCount);
          }
          if (nameIndex_ != null) {
            output.WriteRawTag(58);
            output.WriteMessage(NameIndex);
          }
          if (nameFilter_ != null) {
            output.WriteRawTag(66);
            output.WriteMessage(NameFilter);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        /// <summary>
        /// Must match InternalWriteTo; each present field costs one tag byte plus its body.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          // Includes one tag byte and one length prefix per group.
          size += applicationGroups_.CalculateSize(_repeated_applicationGroups_codec);
          if (conversionBlocks_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ConversionBlocks);
          }
          if (ConversionCount != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(ConversionCount);
          }
          if (nameIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(NameIndex);
          }
          if (nameFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(NameFilter);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Overlays other onto this section; null other changes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Conversions other) {
          if (other == null) {
            return;
          }
          // Other's groups are appended after this section's own without matching by name.
          applicationGroups_.Add(other.applicationGroups_);
          if (other.conversionBlocks_ != null) {
            if (conversionBlocks_ == null) {
              ConversionBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
            }
            ConversionBlocks.MergeFrom(other.ConversionBlocks);
          }
          // The count overwrites only when other's is not zero.
          if (other.ConversionCount != 0) {
            ConversionCount = other.ConversionCount;
          }
          // References merge into this section's own instances, created empty first when missing.
          if (other.nameIndex_ != null) {
            if (nameIndex_ == null) {
              NameIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            NameIndex.MergeFrom(other.NameIndex);
          }
          if (other.nameFilter_ != null) {
            if (nameFilter_ == null) {
              NameFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            NameFilter.MergeFrom(other.NameFilter);
          }
          // Combines both sections' unknown-field sets.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from a CodedInputStream into this section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }
        /// <summary>
        /// Reads until ReadTag returns 0; group records append in wire order.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                // One group per tag-10 record, appended.
                applicationGroups_.AddEntriesFrom(ref input, _repeated_applicationGroups_codec);
                break;
              }
              case 18: {
                if (conversionBlocks_ == null) {
                  ConversionBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
                }
                input.ReadMessage(ConversionBlocks);
                break;
              }
              case 24: {
                // Last tag 24 wins.
                ConversionCount = input.ReadInt32();
                break;
              }
              case 58: {
                if (nameIndex_ == null) {
                  NameIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 58 merges into NameIndex.
                input.ReadMessage(NameIndex);
                break;
              }
              case 66: {
                if (nameFilter_ == null) {
                  NameFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 66 merges into NameFilter.
                input.ReadMessage(NameFilter);
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the Conversions message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGenerated]
          public sealed partial class ApplicationGroup : pb::IMessage<ApplicationGroup>, pb::IBufferMessage {
            /// <summary>
            /// Parser for one conversion group; the repeated field in Conversions calls it once per
            /// tag-10 record.
            /// </summary>
            private static readonly pb::MessageParser<ApplicationGroup> _parser = new pb::MessageParser<ApplicationGroup>(() => new ApplicationGroup());
            /// <summary>
            /// Unrecognized fields of this conversion group.
            /// </summary>
            private pb::UnknownFieldSet _unknownFields;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pb::MessageParser<ApplicationGroup> Parser { get { return _parser; } }

            /// <summary>
            /// Position 0 among the nested types of the Conversions descriptor.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pbr::MessageDescriptor Descriptor {
              get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Descriptor.NestedTypes[0]; }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            pbr::MessageDescriptor pb::IMessage.Descriptor {
              get { return Descriptor; }
            }

            /// <summary>
            /// Defaults: empty name and all five region messages null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup() {
            }

            /// <summary>
            /// Copy constructor: the immutable name is shared and each region that is set is
            /// cloned.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup(ApplicationGroup other) : this() {
              name_ = other.name_;
              all_ = other.all_ != null ? other.all_.Clone() : null;
              rational_ = other.rational_ != null ? other.rational_.Clone() : null;
              table_ = other.table_ != null ? other.table_.Clone() : null;
              text_ = other.text_ != null ? other.text_.Clone() : null;
              formula_ = other.formula_ != null ? other.formula_.Clone() : null;
              _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
            }

            /// <summary>
            /// Deep copy, used when Conversions clones its group list.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup Clone() {
              return new ApplicationGroup(this);
            }

            /// <summary>Field number for the "name" field.</summary>
            public const int NameFieldNumber = 1;
            /// <summary>
            /// Never null; the empty string is the unset value and is not written.
            /// </summary>
            private string name_ = "";
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public string Name {
              get { return name_; }
              set {
                // Null throws ArgumentNullException; assign "" to clear the name.
                name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
              }
            }

            /// <summary>Field number for the "all" field.</summary>
            public const int AllFieldNumber = 2;
            /// <summary>
            /// Field 2, tag 18; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion all_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion All {
              get { return all_; }
              set {
                all_ = value;
              }
            }

            /// <summary>Field number for the "rational" field.</summary>
            public const int RationalFieldNumber = 3;
            /// <summary>
            /// Field 3, tag 26; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion rational_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion Rational {
              get { return rational_; }
              set {
                rational_ = value;
              }
            }

            /// <summary>Field number for the "table" field.</summary>
            public const int TableFieldNumber = 4;
            /// <summary>
            /// Field 4, tag 34; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion table_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion Table {
              get { return table_; }
              set {
                table_ = value;
              }
            }

            /// <summary>Field number for the "text" field.</summary>
            public const int TextFieldNumber = 5;
            /// <summary>
            /// Field 5, tag 42; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion text_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion Text {
              get { return text_; }
              set {
                text_ = value;
              }
            }

            /// <summary>Field number for the "formula" field.</summary>
            public const int FormulaFieldNumber = 6;
            /// <summary>
            /// Field 6, tag 50; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion formula_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion Formula {
              get { return formula_; }
              set {
                formula_ = value;
              }
            }

            /// <summary>
            /// Arguments of any other type, including the like-named group classes in sibling
            /// sections, compare unequal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override bool Equals(object other) {
              return Equals(other as ApplicationGroup);
            }

            /// <summary>
            /// Ordinal comparison of the names, then object.Equals on each region.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool Equals(ApplicationGroup other) {
              if (ReferenceEquals(other, null)) {
                return false;
              }
              if (ReferenceEquals(other, this)) {
                return true;
              }
              if (Name != other.Name) return false;
              if (!object.Equals(All, other.All)) return false;
              if (!object.Equals(Rational, other.Rational)) return false;
              if (!object.Equals(Table, other.Table)) return false;
              if (!object.Equals(Text, other.Text)) return false;
              if (!object.Equals(Formula, other.Formula)) return false;
              return Equals(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// The empty name and null regions are left out of the hash.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override int GetHashCode() {
              int hash = 1;
              if (Name.Length != 0) hash ^= Name.GetHashCode();
              if (all_ != null) hash ^= All.GetHashCode();
              if (rational_ != null) hash ^= Rational.GetHashCode();
              if (table_ != null) hash ^= Table.GetHashCode();
              if (text_ != null) hash ^= Text.GetHashCode();
              if (formula_ != null) hash ^= Formula.GetHashCode();
              if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
              }
              return hash;
            }

            /// <summary>
            /// Diagnostic JSON of one conversion group.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override string ToString() {
              return pb::JsonFormatter.ToDiagnosticString(this);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void WriteTo(pb::CodedOutputStream output) {
              output.WriteRawMessage(this);
            }
            /// <summary>
            /// Writes name and regions in number order, skipping unset ones, then unknown fields.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
              if (Name.Length != 0) {
                // 10 = (1 << 3) | 2: field 1, the name as a length-delimited string.
                output.WriteRawTag(10);
                output.WriteString(Name);
              }
              if (all_ != null) {
                output.WriteRawTag(18);
                output.WriteMessage(All);
              }
              if (rational_ != null) {
                output.WriteRawTag(26);
                output.WriteMessage(Rational);
              }
              if (table_ != null) {
                output.WriteRawTag(34);
                output.WriteMessage(Table);
              }
              if (text_ != null) {
                output.WriteRawTag(42);
                output.WriteMessage(Text);
              }
              if (formula_ != null) {
                output.WriteRawTag(50);
                output.WriteMessage(Formula);
              }
              if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
              }
            }

            /// <summary>
            /// Must match InternalWriteTo so Conversions can size this group's length prefix.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public int CalculateSize() {
              int size = 0;
              if (Name.Length != 0) {
                // The name costs tag plus length prefix plus UTF-8 bytes; a 200-byte name needs a
                // 2-byte prefix, giving 203.
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
              }
              if (all_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(All);
              }
              if (rational_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Rational);
              }
              if (table_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Table);
              }
              if (text_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Text);
              }
              if (formula_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Formula);
              }
              if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
              }
              return size;
            }

            /// <summary>
            /// Overlays other onto this group; null other changes nothing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(ApplicationGroup other) {
              if (other == null) {
                return;
              }
              // Only a name that is not empty overwrites; a merge can never clear it.
              if (other.Name.Length != 0) {
                Name = other.Name;
              }
              // Each region set in other merges into this group's region, created empty first when
              // missing.
              if (other.all_ != null) {
                if (all_ == null) {
                  All = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                All.MergeFrom(other.All);
              }
              if (other.rational_ != null) {
                if (rational_ == null) {
                  Rational = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                Rational.MergeFrom(other.Rational);
              }
              if (other.table_ != null) {
                if (table_ == null) {
                  Table = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                Table.MergeFrom(other.Table);
              }
              if (other.text_ != null) {
                if (text_ == null) {
                  Text = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                Text.MergeFrom(other.Text);
              }
              if (other.formula_ != null) {
                if (formula_ == null) {
                  Formula = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                Formula.MergeFrom(other.Formula);
              }
              // Combines both groups' unknown-field sets.
              _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// Reads from a CodedInputStream into this group.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(pb::CodedInputStream input) {
              input.ReadRawMessage(this);
            }
            /// <summary>
            /// Reads until ReadTag returns 0 at the end of this group's length-limited record.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
              uint tag;
              while ((tag = input.ReadTag()) != 0) {
                switch(tag) {
                  default:
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                  case 10: {
                    // Last tag 10 wins.
                    Name = input.ReadString();
                    break;
                  }
                  case 18: {
                    if (all_ == null) {
                      All = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 18 merges into All.
                    input.ReadMessage(All);
                    break;
                  }
                  case 26: {
                    if (rational_ == null) {
                      Rational = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 26 merges into Rational.
                    input.ReadMessage(Rational);
                    break;
                  }
                  case 34: {
                    if (table_ == null) {
                      Table = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 34 merges into Table.
                    input.ReadMessage(Table);
                    break;
                  }
                  case 42: {
                    if (text_ == null) {
                      Text = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 42 merges into Text.
                    input.ReadMessage(Text);
                    break;
                  }
                  case 50: {
                    if (formula_ == null) {
                      Formula = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 50 merges into Formula.
                    input.ReadMessage(Formula);
                    break;
                  }
                }
              }
            }

          }

        }
        #endregion

      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      public sealed partial class EventDefinitions : pb::IMessage<EventDefinitions>, pb::IBufferMessage {
        /// <summary>
        /// Parser for the event definitions section.
        /// </summary>
        private static readonly pb::MessageParser<EventDefinitions> _parser = new pb::MessageParser<EventDefinitions>(() => new EventDefinitions());
        /// <summary>
        /// Unrecognized fields of the event definitions section.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<EventDefinitions> Parser { get { return _parser; } }

        /// <summary>
        /// Position 3 among the root descriptor's nested types.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Descriptor.NestedTypes[3]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        /// <summary>
        /// Defaults: empty group list, no blocks or references, and a count of 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public EventDefinitions() {
        }

        /// <summary>
        /// Copy constructor: the list is cloned with its elements, the count is copied, and each
        /// set reference is cloned.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public EventDefinitions(EventDefinitions other) : this() {
          applicationGroups_ = other.applicationGroups_.Clone();
          eventDefinitionBlocks_ = other.eventDefinitionBlocks_ != null ? other.eventDefinitionBlocks_.Clone() : null;
          eventDefinitionCount_ = other.eventDefinitionCount_;
          hexIdIndex_ = other.hexIdIndex_ != null ? other.hexIdIndex_.Clone() : null;
          hexIdFilter_ = other.hexIdFilter_ != null ? other.hexIdFilter_.Clone() : null;
          idCodeIndex_ = other.idCodeIndex_ != null ? other.idCodeIndex_.Clone() : null;
          idCodeFilter_ = other.idCodeFilter_ != null ? other.idCodeFilter_.Clone() : null;
          qualifiedIdIndex_ = other.qualifiedIdIndex_ != null ? other.qualifiedIdIndex_.Clone() : null;
          qualifiedIdFilter_ = other.qualifiedIdFilter_ != null ? other.qualifiedIdFilter_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public EventDefinitions Clone() {
          return new EventDefinitions(this);
        }

        /// <summary>Field number for the "applicationGroups" field.</summary>
        public const int ApplicationGroupsFieldNumber = 1;
        /// <summary>
        /// Element codec for event groups under tag 10, one length-prefixed record per group.
        /// </summary>
        private static readonly pb::FieldCodec<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Types.ApplicationGroup> _repeated_applicationGroups_codec
            = pb::FieldCodec.ForMessage(10, global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Types.ApplicationGroup.Parser);
        /// <summary>
        /// Readonly and never null; edits go through ApplicationGroups.
        /// </summary>
        private readonly pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Types.ApplicationGroup> applicationGroups_ = new pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Types.ApplicationGroup>();
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Types.ApplicationGroup> ApplicationGroups {
          get { return applicationGroups_; }
        }

        /// <summary>Field number for the "eventDefinitionBlocks" field.</summary>
        public const int EventDefinitionBlocksFieldNumber = 2;
        /// <summary>
        /// Field 2, tag 18; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockList eventDefinitionBlocks_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockList EventDefinitionBlocks {
          get { return eventDefinitionBlocks_; }
          set {
            eventDefinitionBlocks_ = value;
          }
        }

        /// <summary>Field number for the "eventDefinitionCount" field.</summary>
        public const int EventDefinitionCountFieldNumber = 3;
        /// <summary>
        /// Field 3, a varint under tag 24; 0 is never written.
        /// </summary>
        private int eventDefinitionCount_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int EventDefinitionCount {
          get { return eventDefinitionCount_; }
          set {
            eventDefinitionCount_ = value;
          }
        }

        /// <summary>Field number for the "hexIdIndex" field.</summary>
        public const int HexIdIndexFieldNumber = 4;
        /// <summary>
        /// Field 4, tag 34; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef hexIdIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef HexIdIndex {
          get { return hexIdIndex_; }
          set {
            hexIdIndex_ = value;
          }
        }

        /// <summary>Field number for the "hexIdFilter" field.</summary>
        public const int HexIdFilterFieldNumber = 5;
        /// <summary>
        /// Field 5, tag 42; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef hexIdFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef HexIdFilter {
          get { return hexIdFilter_; }
          set {
            hexIdFilter_ = value;
          }
        }

        /// <summary>Field number for the "idCodeIndex" field.</summary>
        public const int IdCodeIndexFieldNumber = 6;
        /// <summary>
        /// Field 6, tag 50; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef idCodeIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef IdCodeIndex {
          get { return idCodeIndex_; }
          set {
            idCodeIndex_ = value;
          }
        }

        /// <summary>Field number for the "idCodeFilter" field.</summary>
        public const int IdCodeFilterFieldNumber = 7;
        /// <summary>
        /// Field 7, tag 58; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef idCodeFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef IdCodeFilter {
          get { return idCodeFilter_; }
          set {
            idCodeFilter_ = value;
          }
        }

        /// <summary>Field number for the "qualifiedIdIndex" field.</summary>
        public const int QualifiedIdIndexFieldNumber = 8;
        /// <summary>
        /// Field 8, tag 66; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef qualifiedIdIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef QualifiedIdIndex {
          get { return qualifiedIdIndex_; }
          set {
            qualifiedIdIndex_ = value;
          }
        }

        /// <summary>Field number for the "qualifiedIdFilter" field.</summary>
        public const int QualifiedIdFilterFieldNumber = 9;
        /// <summary>
        /// Field 9, tag 74 = (9 &lt;&lt; 3) | 2; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef qualifiedIdFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef QualifiedIdFilter {
          get { return qualifiedIdFilter_; }
          set {
            qualifiedIdFilter_ = value;
          }
        }

        /// <summary>
        /// Non-EventDefinitions arguments, including null, compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as EventDefinitions);
        }

        /// <summary>
        /// Ordered comparison of the group lists, then the count, then each reference through
        /// object.Equals, with null only matching null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(EventDefinitions other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if(!applicationGroups_.Equals(other.applicationGroups_)) return false;
          if (!object.Equals(EventDefinitionBlocks, other.EventDefinitionBlocks)) return false;
          if (EventDefinitionCount != other.EventDefinitionCount) return false;
          if (!object.Equals(HexIdIndex, other.HexIdIndex)) return false;
          if (!object.Equals(HexIdFilter, other.HexIdFilter)) return false;
          if (!object.Equals(IdCodeIndex, other.IdCodeIndex)) return false;
          if (!object.Equals(IdCodeFilter, other.IdCodeFilter)) return false;
          if (!object.Equals(QualifiedIdIndex, other.QualifiedIdIndex)) return false;
          if (!object.Equals(QualifiedIdFilter, other.QualifiedIdFilter)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// The list always joins the hash; the count only when not zero; references only when set.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          hash ^= applicationGroups_.GetHashCode();
          if (eventDefinitionBlocks_ != null) hash ^= EventDefinitionBlocks.GetHashCode();
          if (EventDefinitionCount != 0) hash ^= EventDefinitionCount.GetHashCode();
          if (hexIdIndex_ != null) hash ^= HexIdIndex.GetHashCode();
          if (hexIdFilter_ != null) hash ^= HexIdFilter.GetHashCode();
          if (idCodeIndex_ != null) hash ^= IdCodeIndex.GetHashCode();
          if (idCodeFilter_ != null) hash ^= IdCodeFilter.GetHashCode();
          if (qualifiedIdIndex_ != null) hash ^= QualifiedIdIndex.GetHashCode();
          if (qualifiedIdFilter_ != null) hash ^= QualifiedIdFilter.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        /// <summary>
        /// Diagnostic JSON of the event definitions section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }
        /// <summary>
        /// Group records first, then fields 2 to 9 in order, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          applicationGroups_.WriteTo(ref output, _repeated_applicationGroups_codec);
          if (eventDefinitionBlocks_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(EventDefinitionBlocks);
          }
          if (EventDefinitionCount != 0) {
            output.WriteRawTag(24);
            // A negative count would be written as a 10-byte varint.
            output.WriteInt32(EventDefinitionCount);
          }
          if (hexIdIndex_ != null) {
            output.WriteRawTag(34);
            output.WriteMessage(HexIdIndex);
          }
          if (hexIdFilter_ != null) {
            output.WriteRawTag(42);
            output.WriteMessage(HexIdFilter);
          }
          if (idCodeIndex_ != null) {
            output.WriteRawTag(50);
            output.WriteMessage(IdCodeIndex);
          }
          if (idCodeFilter_ != null) {
            output.WriteRawTag(58);
            output.WriteMessage(IdCodeFilter);
          }
          if (qualifiedIdIndex_ != null) {
            output.WriteRawTag(66);
            output.WriteMessage(QualifiedIdIndex);
          }
          if (qualifiedIdFilter_ != null) {
            output.WriteRawTag(74);
            output.WriteMessage(QualifiedIdFilter);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        /// <summary>
        /// Must match InternalWriteTo so the root can size this section's length prefix.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          // One tag byte, one length prefix and one body per group.
          size += applicationGroups_.CalculateSize(_repeated_applicationGroups_codec);
          if (eventDefinitionBlocks_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(EventDefinitionBlocks);
          }
          if (EventDefinitionCount != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(EventDefinitionCount);
          }
          if (hexIdIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(HexIdIndex);
          }
          if (hexIdFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(HexIdFilter);
          }
          if (idCodeIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(IdCodeIndex);
          }
          if (idCodeFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(IdCodeFilter);
          }
          if (qualifiedIdIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(QualifiedIdIndex);
          }
          if (qualifiedIdFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(QualifiedIdFilter);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Overlays other onto this section; null other changes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(EventDefinitions other) {
          if (other == null) {
            return;
          }
          // Other's groups are appended after this section's own without matching by name.
          applicationGroups_.Add(other.applicationGroups_);
          if (other.eventDefinitionBlocks_ != null) {
            if (eventDefinitionBlocks_ == null) {
              EventDefinitionBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
            }
            EventDefinitionBlocks.MergeFrom(other.EventDefinitionBlocks);
          }
          // The count overwrites only when other's is not zero.
          if (other.EventDefinitionCount != 0) {
            EventDefinitionCount = other.EventDefinitionCount;
          }
          // References merge into this section's own instances, created empty first when missing.
          if (other.hexIdIndex_ != null) {
            if (hexIdIndex_ == null) {
              HexIdIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            HexIdIndex.MergeFrom(other.HexIdIndex);
          }
          if (other.hexIdFilter_ != null) {
            if (hexIdFilter_ == null) {
              HexIdFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            HexIdFilter.MergeFrom(other.HexIdFilter);
          }
          if (other.idCodeIndex_ != null) {
            if (idCodeIndex_ == null) {
              IdCodeIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            IdCodeIndex.MergeFrom(other.IdCodeIndex);
          }
          if (other.idCodeFilter_ != null) {
            if (idCodeFilter_ == null) {
              IdCodeFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            IdCodeFilter.MergeFrom(other.IdCodeFilter);
          }
          if (other.qualifiedIdIndex_ != null) {
            if (qualifiedIdIndex_ == null) {
              QualifiedIdIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            QualifiedIdIndex.MergeFrom(other.QualifiedIdIndex);
          }
          if (other.qualifiedIdFilter_ != null) {
            if (qualifiedIdFilter_ == null) {
              QualifiedIdFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            QualifiedIdFilter.MergeFrom(other.QualifiedIdFilter);
          }
          // Combines both sections' unknown-field sets.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from a CodedInputStream into this section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }
        /// <summary>
        /// Reads until ReadTag returns 0; scalar tags keep the last value and message tags merge.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                // One event group per tag-10 record, appended in wire order.
                applicationGroups_.AddEntriesFrom(ref input, _repeated_applicationGroups_codec);
                break;
              }
              case 18: {
                if (eventDefinitionBlocks_ == null) {
                  EventDefinitionBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
                }
                input.ReadMessage(EventDefinitionBlocks);
                break;
              }
              case 24: {
                // Last tag 24 wins.
                EventDefinitionCount = input.ReadInt32();
                break;
              }
              case 34: {
                if (hexIdIndex_ == null) {
                  HexIdIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 34 merges into HexIdIndex.
                input.ReadMessage(HexIdIndex);
                break;
              }
              case 42: {
                if (hexIdFilter_ == null) {
                  HexIdFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 42 merges into HexIdFilter.
                input.ReadMessage(HexIdFilter);
                break;
              }
              case 50: {
                if (idCodeIndex_ == null) {
                  IdCodeIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 50 merges into IdCodeIndex.
                input.ReadMessage(IdCodeIndex);
                break;
              }
              case 58: {
                if (idCodeFilter_ == null) {
                  IdCodeFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 58 merges into IdCodeFilter.
                input.ReadMessage(IdCodeFilter);
                break;
              }
              case 66: {
                if (qualifiedIdIndex_ == null) {
                  QualifiedIdIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 66 merges into QualifiedIdIndex.
                input.ReadMessage(QualifiedIdIndex);
                break;
              }
              case 74: {
                if (qualifiedIdFilter_ == null) {
                  QualifiedIdFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 74 merges into QualifiedIdFilter.
                input.ReadMessage(QualifiedIdFilter);
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the EventDefinitions message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGenerated]
          public sealed partial class ApplicationGroup : pb::IMessage<ApplicationGroup>, pb::IBufferMessage {
            /// <summary>
            /// Parser for one event group, with just a name and one region; the list in
            /// EventDefinitions calls it per tag-10 record.
            /// </summary>
            private static readonly pb::MessageParser<ApplicationGroup> _parser = new pb::MessageParser<ApplicationGroup>(() => new ApplicationGroup());
            /// <summary>
            /// Unrecognized fields of this event group.
            /// </summary>
            private pb::UnknownFieldSet _unknownFields;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pb::MessageParser<ApplicationGroup> Parser { get { return _parser; } }

            /// <summary>
            /// Position 0 among the nested types of the EventDefinitions descriptor.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pbr::MessageDescriptor Descriptor {
              get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Descriptor.NestedTypes[0]; }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            pbr::MessageDescriptor pb::IMessage.Descriptor {
              get { return Descriptor; }
            }

            /// <summary>
            /// Defaults: empty name and no region.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup() {
            }

            /// <summary>
            /// Copy constructor: the name is shared since strings are immutable; the region is
            /// cloned when set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup(ApplicationGroup other) : this() {
              name_ = other.name_;
              all_ = other.all_ != null ? other.all_.Clone() : null;
              _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup Clone() {
              return new ApplicationGroup(this);
            }

            /// <summary>Field number for the "name" field.</summary>
            public const int NameFieldNumber = 1;
            /// <summary>
            /// Never null; the empty string is the unset value.
            /// </summary>
            private string name_ = "";
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public string Name {
              get { return name_; }
              set {
                // Null throws ArgumentNullException.
                name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
              }
            }

            /// <summary>Field number for the "all" field.</summary>
            public const int AllFieldNumber = 2;
            /// <summary>
            /// Field 2, tag 18; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion all_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion All {
              get { return all_; }
              set {
                all_ = value;
              }
            }

            /// <summary>
            /// Other types, including the other sections' group classes, compare unequal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override bool Equals(object other) {
              return Equals(other as ApplicationGroup);
            }

            /// <summary>
            /// Ordinal name comparison, then the region, then unknown fields.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool Equals(ApplicationGroup other) {
              if (ReferenceEquals(other, null)) {
                return false;
              }
              if (ReferenceEquals(other, this)) {
                return true;
              }
              if (Name != other.Name) return false;
              if (!object.Equals(All, other.All)) return false;
              return Equals(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// Empty name and null region are skipped in the hash.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override int GetHashCode() {
              int hash = 1;
              if (Name.Length != 0) hash ^= Name.GetHashCode();
              if (all_ != null) hash ^= All.GetHashCode();
              if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
              }
              return hash;
            }

            /// <summary>
            /// Diagnostic JSON of one event group.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override string ToString() {
              return pb::JsonFormatter.ToDiagnosticString(this);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void WriteTo(pb::CodedOutputStream output) {
              output.WriteRawMessage(this);
            }
            /// <summary>
            /// Name under tag 10 when not empty, region under tag 18 when set, then unknown fields.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
              if (Name.Length != 0) {
                output.WriteRawTag(10);
                output.WriteString(Name);
              }
              if (all_ != null) {
                output.WriteRawTag(18);
                output.WriteMessage(All);
              }
              if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
              }
            }

            /// <summary>
            /// Example: name "E" and no region give 1 + 1 + 1 = 3 bytes.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public int CalculateSize() {
              int size = 0;
              if (Name.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
              }
              if (all_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(All);
              }
              if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
              }
              return size;
            }

            /// <summary>
            /// Overlays other onto this group; null other changes nothing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(ApplicationGroup other) {
              if (other == null) {
                return;
              }
              // A name that is not empty overwrites; an empty one leaves the current name.
              if (other.Name.Length != 0) {
                Name = other.Name;
              }
              // The region merges recursively into this group's own instance.
              if (other.all_ != null) {
                if (all_ == null) {
                  All = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                All.MergeFrom(other.All);
              }
              // Combines both groups' unknown-field sets.
              _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// Reads from a CodedInputStream into this group.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(pb::CodedInputStream input) {
              input.ReadRawMessage(this);
            }
            /// <summary>
            /// Reads until ReadTag returns 0 at the end of the group's record.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
              uint tag;
              while ((tag = input.ReadTag()) != 0) {
                switch(tag) {
                  default:
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                  case 10: {
                    // Last tag 10 wins.
                    Name = input.ReadString();
                    break;
                  }
                  case 18: {
                    if (all_ == null) {
                      All = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 18 merges into All.
                    input.ReadMessage(All);
                    break;
                  }
                }
              }
            }

          }

        }
        #endregion

      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      public sealed partial class ErrorDefinitions : pb::IMessage<ErrorDefinitions>, pb::IBufferMessage {
        /// <summary>
        /// Parser for the error definitions section.
        /// </summary>
        private static readonly pb::MessageParser<ErrorDefinitions> _parser = new pb::MessageParser<ErrorDefinitions>(() => new ErrorDefinitions());
        /// <summary>
        /// Unrecognized fields of the error definitions section.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<ErrorDefinitions> Parser { get { return _parser; } }

        /// <summary>
        /// Position 4 among the root descriptor's nested types.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Descriptor.NestedTypes[4]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        /// <summary>
        /// Defaults: empty group list, no blocks or references, and a count of 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ErrorDefinitions() {
        }

        /// <summary>
        /// Copy constructor: the list is cloned with its elements, the count is copied, and set
        /// references are cloned.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ErrorDefinitions(ErrorDefinitions other) : this() {
          applicationGroups_ = other.applicationGroups_.Clone();
          errorDefinitionBlocks_ = other.errorDefinitionBlocks_ != null ? other.errorDefinitionBlocks_.Clone() : null;
          errorDefinitionCount_ = other.errorDefinitionCount_;
          parameterIdentifierIndex_ = other.parameterIdentifierIndex_ != null ? other.parameterIdentifierIndex_.Clone() : null;
          parameterIdentifierFilter_ = other.parameterIdentifierFilter_ != null ? other.parameterIdentifierFilter_.Clone() : null;
          groupIndex_ = other.groupIndex_ != null ? other.groupIndex_.Clone() : null;
          groupFilter_ = other.groupFilter_ != null ? other.groupFilter_.Clone() : null;
          nameIndex_ = other.nameIndex_ != null ? other.nameIndex_.Clone() : null;
          nameFilter_ = other.nameFilter_ != null ? other.nameFilter_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ErrorDefinitions Clone() {
          return new ErrorDefinitions(this);
        }

        /// <summary>Field number for the "applicationGroups" field.</summary>
        public const int ApplicationGroupsFieldNumber = 1;
        /// <summary>
        /// Element codec for error groups under tag 10, one length-prefixed record per group.
        /// </summary>
        private static readonly pb::FieldCodec<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup> _repeated_applicationGroups_codec
            = pb::FieldCodec.ForMessage(10, global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup.Parser);
        /// <summary>
        /// Readonly and never null; edits go through ApplicationGroups.
        /// </summary>
        private readonly pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup> applicationGroups_ = new pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup>();
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup> ApplicationGroups {
          get { return applicationGroups_; }
        }

        /// <summary>Field number for the "errorDefinitionBlocks" field.</summary>
        public const int ErrorDefinitionBlocksFieldNumber = 2;
        /// <summary>
        /// Field 2, tag 18; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockList errorDefinitionBlocks_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockList ErrorDefinitionBlocks {
          get { return errorDefinitionBlocks_; }
          set {
            errorDefinitionBlocks_ = value;
          }
        }

        /// <summary>Field number for the "errorDefinitionCount" field.</summary>
        public const int ErrorDefinitionCountFieldNumber = 3;
        /// <summary>
        /// Field 3, a varint under tag 24; 0 is never written.
        /// </summary>
        private int errorDefinitionCount_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int ErrorDefinitionCount {
          get { return errorDefinitionCount_; }
          set {
            errorDefinitionCount_ = value;
          }
        }

        /// <summary>Field number for the "parameterIdentifierIndex" field.</summary>
        public const int ParameterIdentifierIndexFieldNumber = 4;
        /// <summary>
        /// Field 4, tag 34; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef parameterIdentifierIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef ParameterIdentifierIndex {
          get { return parameterIdentifierIndex_; }
          set {
            parameterIdentifierIndex_ = value;
          }
        }

        /// <summary>Field number for the "parameterIdentifierFilter" field.</summary>
        public const int ParameterIdentifierFilterFieldNumber = 5;
        /// <summary>
        /// Field 5, tag 42; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef parameterIdentifierFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef ParameterIdentifierFilter {
          get { return parameterIdentifierFilter_; }
          set {
            parameterIdentifierFilter_ = value;
          }
        }

        /// <summary>Field number for the "groupIndex" field.</summary>
        public const int GroupIndexFieldNumber = 6;
        /// <summary>
        /// Field 6, tag 50; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef groupIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef GroupIndex {
          get { return groupIndex_; }
          set {
            groupIndex_ = value;
          }
        }

        /// <summary>Field number for the "groupFilter" field.</summary>
        public const int GroupFilterFieldNumber = 7;
        /// <summary>
        /// Field 7, tag 58; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef groupFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef GroupFilter {
          get { return groupFilter_; }
          set {
            groupFilter_ = value;
          }
        }

        /// <summary>Field number for the "nameIndex" field.</summary>
        public const int NameIndexFieldNumber = 8;
        /// <summary>
        /// Field 8, tag 66; the same name as in Parameters, but a different field number.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef nameIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef NameIndex {
          get { return nameIndex_; }
          set {
            nameIndex_ = value;
          }
        }

        /// <summary>Field number for the "nameFilter" field.</summary>
        public const int NameFilterFieldNumber = 9;
        /// <summary>
        /// Field 9, tag 74; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef nameFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef NameFilter {
          get { return nameFilter_; }
          set {
            nameFilter_ = value;
          }
        }

        /// <summary>
        /// Non-ErrorDefinitions arguments, including null, compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as ErrorDefinitions);
        }

        /// <summary>
        /// Ordered list comparison, the count by value, then each reference through object.Equals.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(ErrorDefinitions other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if(!applicationGroups_.Equals(other.applicationGroups_)) return false;
          if (!object.Equals(ErrorDefinitionBlocks, other.ErrorDefinitionBlocks)) return false;
          if (ErrorDefinitionCount != other.ErrorDefinitionCount) return false;
          if (!object.Equals(ParameterIdentifierIndex, other.ParameterIdentifierIndex)) return false;
          if (!object.Equals(ParameterIdentifierFilter, other.ParameterIdentifierFilter)) return false;
          if (!object.Equals(GroupIndex, other.GroupIndex)) return false;
          if (!object.Equals(GroupFilter, other.GroupFilter)) return false;
          if (!object.Equals(NameIndex, other.NameIndex)) return false;
          if (!object.Equals(NameFilter, other.NameFilter)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// The list always joins the hash; the count only when not zero; references only when set.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          hash ^= applicationGroups_.GetHashCode();
          if (errorDefinitionBlocks_ != null) hash ^= ErrorDefinitionBlocks.GetHashCode();
          if (ErrorDefinitionCount != 0) hash ^= ErrorDefinitionCount.GetHashCode();
          if (parameterIdentifierIndex_ != null) hash ^= ParameterIdentifierIndex.GetHashCode();
          if (parameterIdentifierFilter_ != null) hash ^= ParameterIdentifierFilter.GetHashCode();
          if (groupIndex_ != null) hash ^= GroupIndex.GetHashCode();
          if (groupFilter_ != null) hash ^= GroupFilter.GetHashCode();
          if (nameIndex_ != null) hash ^= NameIndex.GetHashCode();
          if (nameFilter_ != null) hash ^= NameFilter.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        /// <summary>
        /// Diagnostic JSON of the error definitions section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }
        /// <summary>
        /// Group records first, then fields 2 to 9 in order, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          applicationGroups_.WriteTo(ref output, _repeated_applicationGroups_codec);
          if (errorDefinitionBlocks_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(ErrorDefinitionBlocks);
          }
          if (ErrorDefinitionCount != 0) {
            output.WriteRawTag(24);
            // Example: ErrorDefinitionCount 130 writes 24, then the two varint bytes of 130.
            output.WriteInt32(ErrorDefinitionCount);
          }
          if (parameterIdentifierIndex_ != null) {
            output.WriteRawTag(34);
            output.WriteMessage(ParameterIdentifierIndex);
          }
          if (parameterIdentifierFilter_ != null) {
            output.WriteRawTag(42);
            output.WriteMessage(ParameterIdentifierFilter);
          }
          if (groupIndex_ != null) {
            output.WriteRawTag(50);
            output.WriteMessage(GroupIndex);
          }
          if (groupFilter_ != null) {
            output.WriteRawTag(58);
            output.WriteMessage(GroupFilter);
          }
          if (nameIndex_ != null) {
            output.WriteRawTag(66);
            output.WriteMessage(NameIndex);
          }
          if (nameFilter_ != null) {
            output.WriteRawTag(74);
            output.WriteMessage(NameFilter);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        /// <summary>
        /// Must match InternalWriteTo; 130 above costs 1 + 2 = 3 bytes here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          size += applicationGroups_.CalculateSize(_repeated_applicationGroups_codec);
          if (errorDefinitionBlocks_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ErrorDefinitionBlocks);
          }
          if (ErrorDefinitionCount != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(ErrorDefinitionCount);
          }
          if (parameterIdentifierIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ParameterIdentifierIndex);
          }
          if (parameterIdentifierFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ParameterIdentifierFilter);
          }
          if (groupIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupIndex);
          }
          if (groupFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupFilter);
          }
          if (nameIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(NameIndex);
          }
          if (nameFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(NameFilter);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Overlays other onto this section; null other changes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(ErrorDefinitions other) {
          if (other == null) {
            return;
          }
          // Other's groups are appended after this section's own without matching by name.
          applicationGroups_.Add(other.applicationGroups_);
          if (other.errorDefinitionBlocks_ != null) {
            if (errorDefinitionBlocks_ == null) {
              ErrorDefinitionBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
            }
            ErrorDefinitionBlocks.MergeFrom(other.ErrorDefinitionBlocks);
          }
          // The count overwrites only when other's is not zero.
          if (other.ErrorDefinitionCount != 0) {
            ErrorDefinitionCount = other.ErrorDefinitionCount;
          }
          // References merge into this section's own instances, created empty first when missing.
          if (other.parameterIdentifierIndex_ != null) {
            if (parameterIdentifierIndex_ == null) {
              ParameterIdentifierIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            ParameterIdentifierIndex.MergeFrom(other.ParameterIdentifierIndex);
          }
          if (other.parameterIdentifierFilter_ != null) {
            if (parameterIdentifierFilter_ == null) {
              ParameterIdentifierFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            ParameterIdentifierFilter.MergeFrom(other.ParameterIdentifierFilter);
          }
          if (other.groupIndex_ != null) {
            if (groupIndex_ == null) {
              GroupIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            GroupIndex.MergeFrom(other.GroupIndex);
          }
          if (other.groupFilter_ != null) {
            if (groupFilter_ == null) {
              GroupFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            GroupFilter.MergeFrom(other.GroupFilter);
          }
          if (other.nameIndex_ != null) {
            if (nameIndex_ == null) {
              NameIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            NameIndex.MergeFrom(other.NameIndex);
          }
          if (other.nameFilter_ != null) {
            if (nameFilter_ == null) {
              NameFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            NameFilter.MergeFrom(other.NameFilter);
          }
          // Combines both sections' unknown-field sets.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from a CodedInputStream into this section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }
        /// <summary>
        /// Reads until ReadTag returns 0; scalar tags keep the last value and message tags merge.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                // One error group per tag-10 record, appended in wire order.
                applicationGroups_.AddEntriesFrom(ref input, _repeated_applicationGroups_codec);
                break;
              }
              case 18: {
                if (errorDefinitionBlocks_ == null) {
                  ErrorDefinitionBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
                }
                input.ReadMessage(ErrorDefinitionBlocks);
                break;
              }
              case 24: {
                // Last tag 24 wins.
                ErrorDefinitionCount = input.ReadInt32();
                break;
              }
              case 34: {
                if (parameterIdentifierIndex_ == null) {
                  ParameterIdentifierIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 34 merges into ParameterIdentifierIndex.
                input.ReadMessage(ParameterIdentifierIndex);
                break;
              }
              case 42: {
                if (parameterIdentifierFilter_ == null) {
                  ParameterIdentifierFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 42 merges into ParameterIdentifierFilter.
                input.ReadMessage(ParameterIdentifierFilter);
                break;
              }
              case 50: {
                if (groupIndex_ == null) {
                  GroupIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 50 merges into GroupIndex.
                input.ReadMessage(GroupIndex);
                break;
              }
              case 58: {
                if (groupFilter_ == null) {
                  GroupFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 58 merges into GroupFilter.
                input.ReadMessage(GroupFilter);
                break;
              }
              case 66: {
                if (nameIndex_ == null) {
                  NameIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 66 merges into NameIndex.
                input.ReadMessage(NameIndex);
                break;
              }
              case 74: {
                if (nameFilter_ == null) {
                  NameFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 74 merges into NameFilter.
                input.ReadMessage(NameFilter);
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the ErrorDefinitions message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGenerated]
          public sealed partial class ApplicationGroup : pb::IMessage<ApplicationGroup>, pb::IBufferMessage {
            /// <summary>
            /// Parser for one error group with a name and one region; the list in ErrorDefinitions
            /// calls it per tag-10 record.
            /// </summary>
            private static readonly pb::MessageParser<ApplicationGroup> _parser = new pb::MessageParser<ApplicationGroup>(() => new ApplicationGroup());
            /// <summary>
            /// Unrecognized fields of this error group.
            /// </summary>
            private pb::UnknownFieldSet _unknownFields;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pb::MessageParser<ApplicationGroup> Parser { get { return _parser; } }

            /// <summary>
            /// Position 0 among the nested types of the ErrorDefinitions descriptor.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static pbr::MessageDescriptor Descriptor {
              get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Descriptor.NestedTypes[0]; }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            pbr::MessageDescriptor pb::IMessage.Descriptor {
              get { return Descriptor; }
            }

            /// <summary>
            /// Defaults: empty name and no region.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup() {
            }

            /// <summary>
            /// Copy constructor: the immutable name is shared and the region is cloned when set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup(ApplicationGroup other) : this() {
              name_ = other.name_;
              all_ = other.all_ != null ? other.all_.Clone() : null;
              _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ApplicationGroup Clone() {
              return new ApplicationGroup(this);
            }

            /// <summary>Field number for the "name" field.</summary>
            public const int NameFieldNumber = 1;
            /// <summary>
            /// Never null; the empty string is the unset value.
            /// </summary>
            private string name_ = "";
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public string Name {
              get { return name_; }
              set {
                // Null throws ArgumentNullException.
                name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
              }
            }

            /// <summary>Field number for the "all" field.</summary>
            public const int AllFieldNumber = 2;
            /// <summary>
            /// Field 2, tag 18; null when absent.
            /// </summary>
            private global::SELNEVO.FFC.Protobuf.ScrollRegion all_;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::SELNEVO.FFC.Protobuf.ScrollRegion All {
              get { return all_; }
              set {
                all_ = value;
              }
            }

            /// <summary>
            /// Other types, including the EventDefinitions group class of the same shape, compare
            /// unequal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override bool Equals(object other) {
              return Equals(other as ApplicationGroup);
            }

            /// <summary>
            /// Ordinal name comparison, then the region, then unknown fields.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool Equals(ApplicationGroup other) {
              if (ReferenceEquals(other, null)) {
                return false;
              }
              if (ReferenceEquals(other, this)) {
                return true;
              }
              if (Name != other.Name) return false;
              if (!object.Equals(All, other.All)) return false;
              return Equals(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// Empty name and null region are skipped in the hash.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override int GetHashCode() {
              int hash = 1;
              if (Name.Length != 0) hash ^= Name.GetHashCode();
              if (all_ != null) hash ^= All.GetHashCode();
              if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
              }
              return hash;
            }

            /// <summary>
            /// Diagnostic JSON of one error group.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override string ToString() {
              return pb::JsonFormatter.ToDiagnosticString(this);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void WriteTo(pb::CodedOutputStream output) {
              output.WriteRawMessage(this);
            }
            /// <summary>
            /// Name under tag 10 when not empty, region under tag 18 when set, then unknown fields.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
              if (Name.Length != 0) {
                output.WriteRawTag(10);
                output.WriteString(Name);
              }
              if (all_ != null) {
                output.WriteRawTag(18);
                output.WriteMessage(All);
              }
              if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
              }
            }

            /// <summary>
            /// Must match InternalWriteTo so ErrorDefinitions can size this group's length prefix.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public int CalculateSize() {
              int size = 0;
              if (Name.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
              }
              if (all_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(All);
              }
              if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
              }
              return size;
            }

            /// <summary>
            /// Overlays other onto this group; null other changes nothing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(ApplicationGroup other) {
              if (other == null) {
                return;
              }
              // A name that is not empty overwrites; an empty one leaves the current name.
              if (other.Name.Length != 0) {
                Name = other.Name;
              }
              // The region merges recursively into this group's own instance.
              if (other.all_ != null) {
                if (all_ == null) {
                  All = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                All.MergeFrom(other.All);
              }
              // Combines both groups' unknown-field sets.
              _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
            }

            /// <summary>
            /// Reads from a CodedInputStream into this group.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public void MergeFrom(pb::CodedInputStream input) {
              input.ReadRawMessage(this);
            }
            /// <summary>
            /// Reads until ReadTag returns 0 at the end of the group's record.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
              uint tag;
              while ((tag = input.ReadTag()) != 0) {
                switch(tag) {
                  default:
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                  case 10: {
                    // Last tag 10 wins.
                    Name = input.ReadString();
                    break;
                  }
                  case 18: {
                    if (all_ == null) {
                      All = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                    }
                    // Tag 18 merges into All.
                    input.ReadMessage(All);
                    break;
                  }
                }
              }
            }

          }

        }
        #endregion

      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      public sealed partial class SourceChannelDescriptions : pb::IMessage<SourceChannelDescriptions>, pb::IBufferMessage {
        /// <summary>
        /// Parser for the source channel descriptions section.
        /// </summary>
        private static readonly pb::MessageParser<SourceChannelDescriptions> _parser = new pb::MessageParser<SourceChannelDescriptions>(() => new SourceChannelDescriptions());
        /// <summary>
        /// Unrecognized fields of this section.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<SourceChannelDescriptions> Parser { get { return _parser; } }

        /// <summary>
        /// Position 5 among the root descriptor's nested types.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Descriptor.NestedTypes[5]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        /// <summary>
        /// Defaults: no blocks, regions or references, and a count of 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public SourceChannelDescriptions() {
        }

        /// <summary>
        /// Copy constructor: the count is copied and each set message is cloned; unset ones stay
        /// null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public SourceChannelDescriptions(SourceChannelDescriptions other) : this() {
          sourceChannelBlocks_ = other.sourceChannelBlocks_ != null ? other.sourceChannelBlocks_.Clone() : null;
          sourceChannelCount_ = other.sourceChannelCount_;
          loggedChannels_ = other.loggedChannels_ != null ? other.loggedChannels_.Clone() : null;
          rowChannels_ = other.rowChannels_ != null ? other.rowChannels_.Clone() : null;
          sourceChannelIdIndex_ = other.sourceChannelIdIndex_ != null ? other.sourceChannelIdIndex_.Clone() : null;
          sourceChannelIdFilter_ = other.sourceChannelIdFilter_ != null ? other.sourceChannelIdFilter_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public SourceChannelDescriptions Clone() {
          return new SourceChannelDescriptions(this);
        }

        /// <summary>Field number for the "sourceChannelBlocks" field.</summary>
        public const int SourceChannelBlocksFieldNumber = 1;
        /// <summary>
        /// Field 1, tag 10; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockList sourceChannelBlocks_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockList SourceChannelBlocks {
          get { return sourceChannelBlocks_; }
          set {
            sourceChannelBlocks_ = value;
          }
        }

        /// <summary>Field number for the "sourceChannelCount" field.</summary>
        public const int SourceChannelCountFieldNumber = 2;
        /// <summary>
        /// Field 2, a varint under tag 16; 0 is never written.
        /// </summary>
        private int sourceChannelCount_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int SourceChannelCount {
          get { return sourceChannelCount_; }
          set {
            sourceChannelCount_ = value;
          }
        }

        /// <summary>Field number for the "loggedChannels" field.</summary>
        public const int LoggedChannelsFieldNumber = 3;
        /// <summary>
        /// Field 3, tag 26; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.ScrollRegion loggedChannels_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.ScrollRegion LoggedChannels {
          get { return loggedChannels_; }
          set {
            loggedChannels_ = value;
          }
        }

        /// <summary>Field number for the "rowChannels" field.</summary>
        public const int RowChannelsFieldNumber = 4;
        /// <summary>
        /// Field 4, tag 34; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.ScrollRegion rowChannels_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.ScrollRegion RowChannels {
          get { return rowChannels_; }
          set {
            rowChannels_ = value;
          }
        }

        /// <summary>Field number for the "sourceChannelIdIndex" field.</summary>
        public const int SourceChannelIdIndexFieldNumber = 5;
        /// <summary>
        /// Field 5, tag 42; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef sourceChannelIdIndex_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef SourceChannelIdIndex {
          get { return sourceChannelIdIndex_; }
          set {
            sourceChannelIdIndex_ = value;
          }
        }

        /// <summary>Field number for the "sourceChannelIdFilter" field.</summary>
        public const int SourceChannelIdFilterFieldNumber = 6;
        /// <summary>
        /// Field 6, tag 50; null when absent.
        /// </summary>
        private global::SELNEVO.FFC.Protobuf.BlockRef sourceChannelIdFilter_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Protobuf.BlockRef SourceChannelIdFilter {
          get { return sourceChannelIdFilter_; }
          set {
            sourceChannelIdFilter_ = value;
          }
        }

        /// <summary>
        /// Non-SourceChannelDescriptions arguments, including null, compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as SourceChannelDescriptions);
        }

        /// <summary>
        /// The count compares by value and messages through object.Equals, with unknown fields
        /// compared last.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(SourceChannelDescriptions other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (!object.Equals(SourceChannelBlocks, other.SourceChannelBlocks)) return false;
          if (SourceChannelCount != other.SourceChannelCount) return false;
          if (!object.Equals(LoggedChannels, other.LoggedChannels)) return false;
          if (!object.Equals(RowChannels, other.RowChannels)) return false;
          if (!object.Equals(SourceChannelIdIndex, other.SourceChannelIdIndex)) return false;
          if (!object.Equals(SourceChannelIdFilter, other.SourceChannelIdFilter)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// The count joins the hash only when not zero; null messages are skipped.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (sourceChannelBlocks_ != null) hash ^= SourceChannelBlocks.GetHashCode();
          if (SourceChannelCount != 0) hash ^= SourceChannelCount.GetHashCode();
          if (loggedChannels_ != null) hash ^= LoggedChannels.GetHashCode();
          if (rowChannels_ != null) hash ^= RowChannels.GetHashCode();
          if (sourceChannelIdIndex_ != null) hash ^= SourceChannelIdIndex.GetHashCode();
          if (sourceChannelIdFilter_ != null) hash ^= SourceChannelIdFilter.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        /// <summary>
        /// Diagnostic JSON of this section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }
        /// <summary>
        /// Writes fields 1 to 6 in order, each skipped when null or 0, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (sourceChannelBlocks_ != null) {
            output.WriteRawTag(10);
            output.WriteMessage(SourceChannelBlocks);
          }
          if (SourceChannelCount != 0) {
            output.WriteRawTag(16);
            // Example: SourceChannelCount 4 writes the bytes 16, 4.
            output.WriteInt32(SourceChannelCount);
          }
          if (loggedChannels_ != null) {
            output.WriteRawTag(26);
            output.WriteMessage(LoggedChannels);
          }
          if (rowChannels_ != null) {
            output.WriteRawTag(34);
            output.WriteMessage(RowChannels);
          }
          if (sourceChannelIdIndex_ != null) {
            output.WriteRawTag(42);
            output.WriteMessage(SourceChannelIdIndex);
          }
          if (sourceChannelIdFilter_ != null) {
            output.WriteRawTag(50);
            output.WriteMessage(SourceChannelIdFilter);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        /// <summary>
        /// Must match InternalWriteTo so the root can size this section's length prefix.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (sourceChannelBlocks_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(SourceChannelBlocks);
          }
          if (SourceChannelCount != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(SourceChannelCount);
          }
          if (loggedChannels_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(LoggedChannels);
          }
          if (rowChannels_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(RowChannels);
          }
          if (sourceChannelIdIndex_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(SourceChannelIdIndex);
          }
          if (sourceChannelIdFilter_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(SourceChannelIdFilter);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Overlays other onto this section; null other changes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(SourceChannelDescriptions other) {
          if (other == null) {
            return;
          }
          // The block list merges into this section's own instance, created empty first when
          // missing.
          if (other.sourceChannelBlocks_ != null) {
            if (sourceChannelBlocks_ == null) {
              SourceChannelBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
            }
            SourceChannelBlocks.MergeFrom(other.SourceChannelBlocks);
          }
          // Overwrites only with a count that is not zero.
          if (other.SourceChannelCount != 0) {
            SourceChannelCount = other.SourceChannelCount;
          }
          // Regions and references merge recursively rather than replace.
          if (other.loggedChannels_ != null) {
            if (loggedChannels_ == null) {
              LoggedChannels = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
            }
            LoggedChannels.MergeFrom(other.LoggedChannels);
          }
          if (other.rowChannels_ != null) {
            if (rowChannels_ == null) {
              RowChannels = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
            }
            RowChannels.MergeFrom(other.RowChannels);
          }
          if (other.sourceChannelIdIndex_ != null) {
            if (sourceChannelIdIndex_ == null) {
              SourceChannelIdIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            SourceChannelIdIndex.MergeFrom(other.SourceChannelIdIndex);
          }
          if (other.sourceChannelIdFilter_ != null) {
            if (sourceChannelIdFilter_ == null) {
              SourceChannelIdFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
            }
            SourceChannelIdFilter.MergeFrom(other.SourceChannelIdFilter);
          }
          // Combines both sections' unknown-field sets.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from a CodedInputStream into this section.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }
        /// <summary>
        /// Reads until ReadTag returns 0; a repeated count tag keeps the last value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                if (sourceChannelBlocks_ == null) {
                  SourceChannelBlocks = new global::SELNEVO.FFC.Protobuf.BlockList();
                }
                // Tag 10 merges into SourceChannelBlocks.
                input.ReadMessage(SourceChannelBlocks);
                break;
              }
              case 16: {
                // Last tag 16 wins.
                SourceChannelCount = input.ReadInt32();
                break;
              }
              case 26: {
                if (loggedChannels_ == null) {
                  LoggedChannels = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                // Tag 26 merges into LoggedChannels.
                input.ReadMessage(LoggedChannels);
                break;
              }
              case 34: {
                if (rowChannels_ == null) {
                  RowChannels = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
                }
                // Tag 34 merges into RowChannels.
                input.ReadMessage(RowChannels);
                break;
              }
              case 42: {
                if (sourceChannelIdIndex_ == null) {
                  SourceChannelIdIndex = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 42 merges into SourceChannelIdIndex.
                input.ReadMessage(SourceChannelIdIndex);
                break;
              }
              case 50: {
                if (sourceChannelIdFilter_ == null) {
                  SourceChannelIdFilter = new global::SELNEVO.FFC.Protobuf.BlockRef();
                }
                // Tag 50 merges into SourceChannelIdFilter.
                input.ReadMessage(SourceChannelIdFilter);
                break;
              }
            }
          }
        }

      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGenerated]
      public sealed partial class Metadata : pb::IMessage<Metadata>, pb::IBufferMessage {
        /// <summary>
        /// Parser for the metadata section, which holds only three int32 values.
        /// </summary>
        private static readonly pb::MessageParser<Metadata> _parser = new pb::MessageParser<Metadata>(() => new Metadata());
        /// <summary>
        /// Unrecognized fields of the metadata section.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Metadata> Parser { get { return _parser; } }

        /// <summary>
        /// Position 6 among the root descriptor's nested types.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Descriptor.NestedTypes[6]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        /// <summary>
        /// Defaults: all three values 0, so an empty Metadata writes no bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Metadata() {
        }

        /// <summary>
        /// Copy constructor: three ints copied by value plus a copy of the unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Metadata(Metadata other) : this() {
          majorVersion_ = other.majorVersion_;
          minorVersion_ = other.minorVersion_;
          flags_ = other.flags_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Metadata Clone() {
          return new Metadata(this);
        }

        /// <summary>Field number for the "majorVersion" field.</summary>
        public const int MajorVersionFieldNumber = 2;
        /// <summary>
        /// Field 2, a varint under tag 16; declared before field 1, but written after it.
        /// </summary>
        private int majorVersion_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int MajorVersion {
          get { return majorVersion_; }
          set {
            majorVersion_ = value;
          }
        }

        /// <summary>Field number for the "minorVersion" field.</summary>
        public const int MinorVersionFieldNumber = 3;
        /// <summary>
        /// Field 3, a varint under tag 24.
        /// </summary>
        private int minorVersion_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int MinorVersion {
          get { return minorVersion_; }
          set {
            minorVersion_ = value;
          }
        }

        /// <summary>Field number for the "flags" field.</summary>
        public const int FlagsFieldNumber = 1;
        /// <summary>
        /// Field 1, a varint under tag 8 = (1 &lt;&lt; 3) | 0; written first because output follows
        /// field numbers, not declaration order.
        /// </summary>
        private int flags_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int Flags {
          get { return flags_; }
          set {
            flags_ = value;
          }
        }

        /// <summary>
        /// Non-Metadata arguments, including null, compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Metadata);
        }

        /// <summary>
        /// All three values compare by value, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Metadata other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (MajorVersion != other.MajorVersion) return false;
          if (MinorVersion != other.MinorVersion) return false;
          if (Flags != other.Flags) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Each value joins the hash only when not zero.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (MajorVersion != 0) hash ^= MajorVersion.GetHashCode();
          if (MinorVersion != 0) hash ^= MinorVersion.GetHashCode();
          if (Flags != 0) hash ^= Flags.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        /// <summary>
        /// Diagnostic JSON of the metadata.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }
        /// <summary>
        /// Writes Flags, MajorVersion and MinorVersion in field-number order, each skipped at 0;
        /// e.g. Flags 0, major 2, minor 1 gives the bytes 16, 2, 24, 1.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (Flags != 0) {
            output.WriteRawTag(8);
            output.WriteInt32(Flags);
          }
          if (MajorVersion != 0) {
            output.WriteRawTag(16);
            output.WriteInt32(MajorVersion);
          }
          if (MinorVersion != 0) {
            output.WriteRawTag(24);
            output.WriteInt32(MinorVersion);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        /// <summary>
        /// Adds fields in a different order than InternalWriteTo, which leaves the total unchanged;
        /// the example above costs 4 bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (MajorVersion != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(MajorVersion);
          }
          if (MinorVersion != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(MinorVersion);
          }
          if (Flags != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(Flags);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Overlays other onto this metadata; each value overwrites only when not zero, so major 3
        /// merged with other major 0 stays 3. Null other changes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Metadata other) {
          if (other == null) {
            return;
          }
          if (other.MajorVersion != 0) {
            MajorVersion = other.MajorVersion;
          }
          if (other.MinorVersion != 0) {
            MinorVersion = other.MinorVersion;
          }
          if (other.Flags != 0) {
            Flags = other.Flags;
          }
          // Combines both instances' unknown-field sets.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads from a CodedInputStream into this metadata.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }
        /// <summary>
        /// Reads until ReadTag returns 0 at the end of the Metadata record; fields may arrive in
        /// any order, and a repeated tag keeps the last value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 8: {
                // Tag 8: field 1, Flags.
                Flags = input.ReadInt32();
                break;
              }
              case 16: {
                // Tag 16: field 2, MajorVersion.
                MajorVersion = input.ReadInt32();
                break;
              }
              case 24: {
                // Tag 24: field 3, MinorVersion.
                MinorVersion = input.ReadInt32();
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }
  #endregion
}

#endregion Designer generated code
