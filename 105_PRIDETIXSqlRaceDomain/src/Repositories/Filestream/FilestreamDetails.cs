/*
 * Bundles a filestream's info with its data type and the byte lengths of its data, data index and
 * deltas index, so they travel together and can be logged in one line through ToString.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
   internal class FilestreamDetails

   {
      public FilestreamDetails(FileStreamInfo fileStreamInfo, FilestreamDataType dataType, long dataLength, long dataIndexLength, long deltasIndexLength)
      {
         FileStreamInfo = fileStreamInfo;
         DataType = dataType;
         DataLength = dataLength;
         DataIndexLength = dataIndexLength;
         DeltasIndexLength = deltasIndexLength;
         // With no FileStreamInfo the database version falls back to 1.0; otherwise it copies the
         // info's version, and it can still be reset from inside the assembly afterwards.
         FilestreamDatabaseVersion = fileStreamInfo == null ? new Version("1.0") : fileStreamInfo.Version;
      }

      public Version FilestreamDatabaseVersion { get; internal set; }

      public FileStreamInfo FileStreamInfo { get; private set; }
     
      public FilestreamDataType DataType { get; private set; }
      
      public long DataLength { get; private set; }
      
      public long DataIndexLength { get; private set; }

      public long DeltasIndexLength { get; private set; }

      public override string ToString()
      {
         return $"FilestreamDatabaseVersion {FilestreamDatabaseVersion}, FileStreamInfo: {FileStreamInfo}, DataType {DataType}, DataLength {DataLength}, DataIndexLength {DataIndexLength}, DeltasIndexLength {DeltasIndexLength}";
      }

   }
}
