/*
 * Holds an in-memory map from keys to string lists and moves it through the reader, writer and
 * builder it is given. Read and Build replace the whole map, Write hands the current map to the
 * writer, and Lookup queries it. Until Read or Build runs, the map is empty.
 */
using SELNEVO.Indexing.Components.Interfaces;
using SELNEVO.Indexing.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.Indexing
{
    public class Index : IIndex
    {
        private readonly IIndexReader reader;
        private readonly IIndexWriter writer;
        private readonly IIndexBuilder builder;

        private Dictionary<string, List<string>> index;

        public Index(IIndexReader reader, IIndexWriter writer, IIndexBuilder builder)
        {
            this.reader = reader;
            this.writer = writer;
            this.builder = builder;
            this.index = new Dictionary<string, List<string>>();
        }

        public void Read()
        {
            // Replaces the map with whatever the reader returns; nothing is merged.
            this.index = reader.Read();
        }

        public void Write()
        {
            this.writer.Write(index);
        }

        public void Build()
        {
            this.index = builder.Build();
        }

        public string[] Lookup(string key)
        {
            List<string> paths;
            // A missing key gives null, not an empty array.
            if (!index.TryGetValue(key, out paths))
            {
                return null;
            }

            // Returns a new array, so callers cannot change the stored list.
            return paths.ToArray();
        }
    }
}
