/*
 * Holds the identity, location and version of one stored filestream. These three are fixed at
 * construction, while CreateDateTime can be set later from inside the assembly and appears in
 * ToString.
 */
using System;


namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
   internal class FileStreamInfo
   {
      public FileStreamInfo(Guid guid, string path, Version version)
      {
         Guid = guid;
         Path = path;
         Version = version;
      }

      public DateTime CreateDateTime { get; internal set; }

      public string Path { get; private set; }

      public Version Version { get; private set; }

      public Guid Guid { get; private set; }

      public override string ToString()
      {
         return $"Guid {Guid}, Version {Version}, Path {Path}, CreateDateTime {CreateDateTime}";
      }
   }
}
