/*
 * Persists an index map to a file by wrapping it in IndexSerializedData and serializing it with
 * DataContractSerializer.
 */
using SELNEVO.Indexing.Components.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace SELNEVO.Indexing.Components.Serialization
{
    public class IndexSerializedFileWriter : IIndexWriter
    {
        private readonly IndexSerializedData data;
        private readonly DataContractSerializer serializer;

        private readonly string path;

        public IndexSerializedFileWriter(string path)
        {
            this.path = path;
            this.data = new IndexSerializedData();
            this.serializer = new DataContractSerializer(typeof(IndexSerializedData));
        }

        public void Write(Dictionary<string, List<string>> index)
        {
            // The same wrapper instance is reused across calls, so it keeps a reference to the
            // last map written.
            data.index = index;
            // Deleting first matters because OpenWrite does not truncate, so a shorter document
            // written over a longer old file would leave trailing bytes.
            File.Delete(path);

            using (Stream stream = File.OpenWrite(path))
            {
                serializer.WriteObject(stream, data);
            }
        }
    }
}
