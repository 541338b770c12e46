/*
 * Binds an index to one file and builds its content from root paths. Its reader and writer are
 * given the same path, so both work on that file. Its builder gets the root paths and two
 * strategies, one accepting .cfg files and one accepting .pgv files.
 */
using System;

using SELNEVO.Atlas.Indexing.Components;
using SELNEVO.Indexing;
using SELNEVO.Indexing.Components;
using SELNEVO.Indexing.Components.Interfaces;
using SELNEVO.Indexing.Components.Serialization;

namespace SELNEVO.Atlas.Indexing
{
    public sealed class AtlasIndex : SELNEVO.Indexing.Index
    {
        public AtlasIndex(string path, string[] rootPaths) : 
                    base(new IndexSerializedFileReader(path),
                        new IndexSerializedFileWriter(path),
                        new IndexBuilder(
                            rootPaths,
                            new IIndexStrategy[] {
                                new CFGIndexStrategy(),
                                new PGVIndexStrategy()
                            }
                        )
                    ) {
        }
    }
}
