using System;
using System.IO;
using SELNEVO.Configuration;
using SELNEVO.FFC;
using SELNEVO.FFC.Cache;
using SELNEVO.FFC.Configuration;
using SELNEVO.FFC.ConfigSerializer;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    /// <summary>
    /// Represents a configuration against which a mounted session can be mounted.
    /// </summary>
    public abstract class MountedConfiguration : IMountedConfiguration
    {
        /// <summary>
        /// Wraps an already resolved Configuration and serialises it to fast format on every
        /// request.
        /// </summary>
        private sealed class ResolvedMountedConfiguration : MountedConfiguration
        {
            private readonly Configuration configuration;
            private readonly string type;

            public ResolvedMountedConfiguration(string identifier, string type, uint? ownerId, Configuration configuration) 
                : base(identifier, ownerId)
            {
                this.configuration = configuration;
                this.type = type;
            }

            public override Configuration Resolve()
            {
                return this.configuration;
            }

            public override void AsFastConfiguration(out string hash, out byte[] fastConfigBuffer)
            {
                // Each call serialises again into a new stream; the hash is whatever the
                // serializer returns while writing it.
                MemoryStream stream = new MemoryStream();
                hash = FastConfigSerializer.Serialize(this.configuration, this.type, this.Identifier).ToStream(stream);
                fastConfigBuffer = stream.ToArray();
            }
        }

        /// <summary>
        /// Reads a fast-format buffer through the cache; the buffer is held and handed back
        /// unchanged.
        /// </summary>
        private sealed class FastMountedConfiguration : MountedConfiguration
        {
            private readonly byte[] buffer;
            private readonly FastConfigDataReader reader;
            private readonly FastConfiguration config;

            public FastMountedConfiguration(string identifier, uint? ownerId, byte[] buffer, IFastConfigCache cache) : base(identifier, ownerId)
            {
                this.buffer = buffer;
                // The stream is read-only, but the caller's array is not copied, so changing it
                // later changes this configuration.
                this.reader = new FastConfigDataReader(new MemoryStream(buffer, writable: false), cache ?? throw new ArgumentNullException(nameof(cache)));
                // FastConfiguration is built once in the constructor, so Resolve always returns
                // the same instance.
                this.config = new FastConfiguration(this.reader);
            }

            public override Configuration Resolve()
            {
                return this.config;
            }

            public override void AsFastConfiguration(out string hash, out byte[] fastConfigBuffer)
            {
                // The hash comes from the reader instead of being computed again; buffer and hash
                // always stay as they were first read.
                hash = this.reader.Hash;
                fastConfigBuffer = this.buffer;
            }
        }

        /// <summary>
        /// Resolves the configuration.
        /// </summary>
        /// <returns>The resolved configuration.</returns>
        public abstract Configuration Resolve();

        /// <summary>
        /// Gets the configuration in fast format together with its hash.
        /// </summary>
        /// <param name="hash">The hash of the fast format configuration.</param>
        /// <param name="fastConfigBuffer">The buffer containing the fast format configuration.</param>
        public abstract void AsFastConfiguration(out string hash, out byte[] fastConfigBuffer);

        /// <summary>
        /// Creates a configuration from an FDT.
        /// </summary>
        /// <param name="identifier">The resulting configuration identifier.</param>
        /// <param name="type">The configuration type.</param>
        /// <param name="ownerId">The FP-owner identifier.</param>
        /// <param name="configuration">The configuration to be mounted.</param>
        /// <returns>A mountable configuration.</returns>
        public static MountedConfiguration FromConfiguration(string identifier, string type, uint? ownerId, Configuration configuration)
        {
            // An empty identifier is refused as well, though the exception type is
            // ArgumentNullException.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            return new ResolvedMountedConfiguration(identifier, type, ownerId, configuration);
        }

        /// <summary>
        /// Creates a configuration from a fast format configuration.
        /// </summary>
        /// <param name="identifier">The identifier of the resulting configuration.</param>
        /// <param name="ownerId">The FP-owner identifier.</param>
        /// <param name="buffer">The buffer containing the fast format configuration.</param>
        /// <param name="cache">A fast configuration cache.</param>
        public static MountedConfiguration FromFastConfiguration(string identifier, uint? ownerId, byte[] buffer, IFastConfigCache cache)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            // Checked here as well as in the constructor, so the exception is raised before any
            // reader is created.
            if (cache == null)
            {
                throw new ArgumentNullException(nameof(cache));
            }

            return new FastMountedConfiguration(identifier, ownerId, buffer, cache);
        }

        /// <summary>
        /// Initialises the common state of a mounted configuration.
        /// </summary>
        /// <param name="identifier">The identifier of the configuration.</param>
        /// <param name="ownerId">The FP-owner identifier.</param>
        protected MountedConfiguration(string identifier, uint? ownerId)
        {
            this.Identifier = identifier;
            this.OwnerId = ownerId;
        }

        /// <summary>
        /// The identifier of the configuration.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// The FP-owner identifier.
        /// </summary>
        public uint? OwnerId { get; }
    }
}
