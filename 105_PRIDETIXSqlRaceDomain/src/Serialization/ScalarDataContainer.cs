using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization;

/// Contains scalar data
/// Channel ids are the ordered list of the channels taken from the keys of the scalar data pairs
/// Scalar Data Pairs map channel ids to data.  The list is in the order the values were inserted.
internal class ScalarDataContainer
{
   // There are 4 bytes for the overall size in bytes in this metadata
   // ChannelCount - 4 bytes (int) followed by the channel ids (uint each)
   // ScalarCount - 4 bytes (int)
   // ScalarSize - 4 Bytes (uint)
   // 
   // Scalar1 - 4 bytes (uint) for channel id (key)
   // N-Scalar1 bytes for the channel data (byte[]) (value)
   // S2
   // S3
   private const int MetaDataSizeInBytes = 4;

   private readonly IList<KeyValuePair<uint, byte[]>> scalarDataPairs;

   public ScalarDataContainer(IList<KeyValuePair<uint, byte[]>> scalarDataPairs)
   {
      this.scalarDataPairs = scalarDataPairs;
   }

   public bool ContainsData => scalarDataPairs.Any();

   /// <summary>
   /// Builds a new list on every access, in pair order.
   /// </summary>
   public IList<uint> ChannelIds => scalarDataPairs.Select(x => x.Key).ToList();

   public IList<KeyValuePair<uint, byte[]>> ScalarDataPairs => scalarDataPairs;

   /// <summary>
   /// Layout: total size (uint), channel count (int), channel ids, entry count (int), entry size
   /// (uint), then each entry as a 4-byte channel id followed by its value.
   /// </summary>
   public void SerializeToStream(Stream stream)
   {
      var totalSizeInBytes = GetSizeInBytes();

      stream.WriteUInt32(totalSizeInBytes);

      WriteChannels(stream);

      WriteScalarData(stream);
   }

   public static ScalarDataContainer DeserializeFromStream(Stream stream)
   {
      stream.ReadUInt32();
      // Channel ids are read only to move past them; ChannelIds is rebuilt from the pair keys.
      ReadChannels(stream);
      var scalarData = ReadScalarData(stream);
      return new ScalarDataContainer(scalarData);
   }

   private void WriteScalarData(Stream stream)
   {
      stream.WriteInt32(ScalarDataPairs.Count);

      // Only the first pair sets the entry size, so every value must share its length.
      var scalarDataSizeInBytes = GetScalarDataSizeInBytes();

      // All row pairs should be the same size
      stream.WriteUInt32(scalarDataSizeInBytes);

      foreach (var scalarDataPair in ScalarDataPairs)
      {
         stream.WriteUInt32(scalarDataPair.Key);

         stream.Write(scalarDataPair.Value, 0, scalarDataPair.Value.Length);
      }
   }

   private static IList<KeyValuePair<uint, byte[]>> ReadScalarData(Stream stream)
   {
      var count = stream.ReadInt32();
      // The stored entry size is 8 plus the value length, so subtracting 8 gives the value length
      // even though each key takes 4 bytes.
      var valueSize = stream.ReadUInt32() - 8;
        
      var scalarDataPairs = new List<KeyValuePair<uint, byte[]>>(count);

      for (var index = 0; index < count; ++index)
      {
         // This uint is the channel id key of the pair.
         var timestamp = stream.ReadUInt32();

         var dataBlockForTimestamp = new byte[valueSize];
         stream.ReadIntoBuffer(dataBlockForTimestamp);
         var element = new KeyValuePair<uint, byte[]>(timestamp, dataBlockForTimestamp);

         scalarDataPairs.Add(element);
      }

      return scalarDataPairs;
   }

   private void WriteChannels(Stream stream)
   {
      stream.WriteInt32(ChannelIds.Count);

      foreach (var channelId in ChannelIds) 
         stream.WriteUInt32(channelId);
   }

   private static IList<uint> ReadChannels(Stream stream)
   {
      var count = stream.ReadInt32();

      var channels = new List<uint>(count);
      for (var index = 0; index < count; ++index)
      {
         var channelId = stream.ReadUInt32();
            
         channels.Add(channelId);
      }

      return channels;
   }

   /// Gets the total size in bytes of the container including all keys and data values
   public uint GetSizeInBytes()
   {
      // With 2 pairs of 4-byte values this gives 4 + 2*4 + 2*(8+4) = 36.
      var metaDataSizeInBytes = MetaDataSizeInBytes + (ChannelIds.Count*sizeof(uint)); // For channel ids too
            
      return (uint)metaDataSizeInBytes + ((uint)ScalarDataPairs.Count)*GetScalarDataSizeInBytes();
   }

   private uint GetScalarDataSizeInBytes()
   {
      var totalSizeInBytes = 8u;

      if (ScalarDataPairs.Count > 0)
         totalSizeInBytes += (uint)ScalarDataPairs[0].Value.Length;
            
      return totalSizeInBytes;
   }
}
