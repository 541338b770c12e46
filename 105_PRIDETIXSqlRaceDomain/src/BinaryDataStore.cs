/*
 * Holds one named binary blob with its description and an optional configuration set id. The
 * constructor keeps the caller's byte array instead of copying it.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
    internal class BinaryDataStore : IDisposable
    {
        private bool disposed;

        internal BinaryDataStore(string identifier, string description, byte[] data)
        {
            this.Identifier = identifier;
            this.Description = description;
            this.Data = data;
        }

        internal BinaryDataStore(string identifier, string description, string configurationSetId, byte[] data) : this(identifier, description, data)
        {    
            this.ConfigurationSetId = configurationSetId;
        }

        public string Identifier { get; private set; }
        public string ConfigurationSetId { get; private set; }
        public string Description { get; private set; }
        public byte[] Data { get; private set; }

        public override string ToString()
        {
            // Prints only the length of the data, not its contents.
            return $"Identifier: {Identifier}, Description: {Description}, ConfigurationSetId: {ConfigurationSetId} Data length: {Data.Length}";
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;

            if (disposing)
            {
                // Replacing the data with an empty array instead of null lets ToString still read
                // Data.Length, which gives 0 after disposal. A second Dispose returns early.
                Data = Array.Empty<byte>();
            }
        }
    }
}
