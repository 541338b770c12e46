/*
 * Holds one index record: a chunk's byte offset and length within the data, plus its start and end
 * timestamps. SizeInBytes is 24, which is two 4-byte ints plus two 8-byte longs.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
  internal class SimpleIndexEntry
  {
    public int OffsetInData { get; private set; }
    public int DataLength { get; private set; }
    public long StartTimestamp { get; private set; }
    public long EndTimestamp { get; private set; }
    internal static int SizeInBytes { get { return 24; } }

    public SimpleIndexEntry(int offsetInData, int dataLength, long startTimestamp, long endTimestamp)
    {
      OffsetInData = offsetInData;
      DataLength = dataLength;
      StartTimestamp = startTimestamp;
      EndTimestamp = endTimestamp;
    }
  }
}
