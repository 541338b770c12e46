/*
 * Loads an index map from a file that holds an IndexSerializedData written by
 * DataContractSerializer, and returns the dictionary inside it. Each Read opens the file again, so
 * repeated calls reflect the file's current content.
 */
using SELNEVO.Indexing.Components.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace SELNEVO.Indexing.Components.Serialization
{
    public class IndexSerializedFileReader : IIndexReader
    {
        private readonly IndexSerializedData data;
        private readonly DataContractSerializer serializer;

        private readonly string path;

        public IndexSerializedFileReader(string path)
        {
            this.path = path;
            this.data = new IndexSerializedData();
            this.serializer = new DataContractSerializer(typeof(IndexSerializedData));

            if (path == null)
            {
                data = null;
            }
        }

        public Dictionary<string, List<string>> Read()
        {
            // The file is opened read-only, and the stream is closed before the dictionary is
            // returned.
            using (Stream stream = File.OpenRead(path))
            {
                IndexSerializedData data = (IndexSerializedData) serializer.ReadObject(stream);
                return data.index;
            }
        }
    }
}
