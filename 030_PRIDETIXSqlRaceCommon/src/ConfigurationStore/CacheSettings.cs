using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents the configurable settings for the SQLracePM cache
    /// </summary>
    internal class CacheSettings
    {
        internal const int DefaultEventArrayCapacity = 20000;
        internal const int DefaultCanDataArrayCapacity = 10000;

        public const string EncryptionKey = "<cache-settings-encryption-key>"; // Changing this will prevent existing configuration data from being read.
        public const string Name = "CacheOptions";
        internal const string CacheSizeSetting = "CacheSize";
        internal const string SampleCacheSizeSetting = "SampleCacheSize";
        internal const string SampleCacheActiveSetting = "SampleCacheActive";
        internal const string ObjectPoolingSizeSetting = "ObjectPoolingSize";
        internal const string ParameterDataPoolingSizeSetting = "ParameterDataPoolingSize";
        internal const string PercentageToKeepFreeSetting = "PercentageToKeepFree";
        internal const string PercentageToFreeSetting = "PercentageToFree";
        internal const string MaximumSlotSizeSetting = "MaximumSlotSize";
        internal const string PartExpiryInMilliSecondsSetting = "PartExpiryInMilliSeconds";
        internal const string MaximumTimeInMemoryBeforeFlushingInSecondsSetting = "MaximumTimeInMemoryBeforeFlushingInSeconds";
        internal const string MaximumTimeInMemoryBeforeFreeingInSecondsSetting = "MaximumTimeInMemoryBeforeFreeingInSeconds";
        /// <summary>
        /// The sizes are in megabytes, so 1024 means a 1 GB cache.
        /// </summary>
        internal const int DefaultCacheSizeInMb = 1024;
        internal const int DefaultSampleCacheSizeInMb = 1024;
        internal static readonly bool DefaultSampleCacheActive = false;
        internal const int DefaultObjectPoolingSize = 512;
        internal const int DefaultParameterDataPoolingSize = 512;
        /// <summary>
        /// With a 1024 MB cache, keeping 10% free leaves about 102 MB of headroom, and freeing 20%
        /// removes about 205 MB in one pass.
        /// </summary>
        internal const int DefaultPercentageToKeepFree = 10;
        internal const int DefaultPercentageToFree = 20;
        internal const int DefaultMaximumSlotSize = 80000;
        internal const int DefaultPartExpiryInMilliSeconds = 10000;
        internal const int DefaultMaximumTimeInMemoryBeforeFlushingInSeconds = 300;
        internal const int DefaultMinimumSampleCapacity = 1000;

        /// <summary>
        /// Slot time ranges are in nanoseconds: 10,000,000,000 ns is 10 s.
        /// </summary>
        internal const long DefaultSlotTimeRange = 10000000000L; //nanoSec==10s
        internal const long DefaultRowDataSlotTimeRange = 60000000000L; //nanoSec==60s
        internal const long DefaultEventDataSlotTimeRange = 60000000000L; //nanoSec==60s
        internal const long DefaultErrorDataSlotTimeRange = 60000000000L; //nanoSec==60s
        internal const int DefaultMaximumTimeInMemoryBeforeFreeingInSeconds = 300;
        internal const long CanDataSlotTimeRange = 5000000000L; //nanoSec==5s


        /// <summary>
        /// Initializes a new instance of the <see cref="CacheSettings" /> class from a collection of settings.
        /// </summary>
        public CacheSettings(List<Setting> settings) : this()
        {
            // The defaults are set first through this(), and then any named values in the list
            // overwrite them.
            Populate(settings);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheSettings" /> class.
        /// </summary>
        public CacheSettings()
            : this(DefaultCacheSizeInMb, DefaultSampleCacheSizeInMb, DefaultPercentageToKeepFree, DefaultPercentageToFree, DefaultMaximumSlotSize, DefaultPartExpiryInMilliSeconds, DefaultMaximumTimeInMemoryBeforeFlushingInSeconds, DefaultMaximumTimeInMemoryBeforeFreeingInSeconds, DefaultObjectPoolingSize, DefaultParameterDataPoolingSize, DefaultSampleCacheActive)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheSettings" /> class.
        /// </summary>
        /// <param name="cacheSize">The requested size of the cache in megabytes.</param>
        /// <param name="maximumTimeInMemory">The maximum time in memory in seconds.</param>
        public CacheSettings(int cacheSize, int maximumTimeInMemory)
            : this(cacheSize, DefaultSampleCacheSizeInMb, DefaultPercentageToKeepFree, DefaultPercentageToFree, DefaultMaximumSlotSize, DefaultPartExpiryInMilliSeconds, maximumTimeInMemory, DefaultMaximumTimeInMemoryBeforeFreeingInSeconds, DefaultObjectPoolingSize, DefaultParameterDataPoolingSize, DefaultSampleCacheActive)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CacheSettings" /> class.
        /// </summary>
        /// <param name="cacheSize">The requested size of the cache in megabytes.</param>
        /// <param name="maximumTimeInMemoryBeforeFlushingInSeconds">The maximum time in memory in seconds before flushing.</param>
        /// <param name="maximumTimeInMemoryBeforeFreeingInSeconds">The maximum time in memory in seconds before freeing.</param>
        internal CacheSettings(int cacheSize, int maximumTimeInMemoryBeforeFlushingInSeconds, int maximumTimeInMemoryBeforeFreeingInSeconds)
            : this(cacheSize, DefaultSampleCacheSizeInMb, DefaultPercentageToKeepFree, DefaultPercentageToFree, DefaultMaximumSlotSize, DefaultPartExpiryInMilliSeconds, maximumTimeInMemoryBeforeFlushingInSeconds, maximumTimeInMemoryBeforeFreeingInSeconds, DefaultObjectPoolingSize, DefaultParameterDataPoolingSize, DefaultSampleCacheActive)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheSettings" /> class.
        /// </summary>
        /// <param name="cacheSize">The requested size of the cache in megabytes.</param>
        public CacheSettings(int cacheSize)
            : this(cacheSize, DefaultMaximumTimeInMemoryBeforeFlushingInSeconds)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheSettings" /> class.
        /// </summary>
        /// <param name="cacheSize">The requested size of the cache in megabytes.</param>
        /// <param name="sampleCacheSize">The requested size of the sample cache in megabytes.</param>
        /// <param name="percentageToKeepFree">The percentage to keep free.</param>
        /// <param name="percentageToFree">The percentage to remove.</param>
        /// <param name="maximumSlotSize">The maximum slot size in bytes.</param>
        /// <param name="partExpiryInMilliSeconds">The time in milliseconds for a data part to exist before expiring to the cache.</param>
        /// <param name="maximumTimeInMemoryBeforeFlushingInSeconds">The maximum time in seconds data will exist in the cache before flushing or removed depending on analysis pending state.</param>
        /// <param name="maximumTimeInMemoryBeforeFreeingInSeconds">The maximum time in seconds data will exist in the cache before removal irrespective of analysis pending state.</param>
        /// <param name="objectPoolingSize">The requested size of the object pooling in megabytes.</param>
        /// <param name="parameterDataPoolingSize">The requested size of the parameter data pooling in megabytes.</param>
        public CacheSettings(int cacheSize, int sampleCacheSize, int percentageToKeepFree, int percentageToFree, int maximumSlotSize, int partExpiryInMilliSeconds, int maximumTimeInMemoryBeforeFlushingInSeconds, int maximumTimeInMemoryBeforeFreeingInSeconds, int objectPoolingSize, int parameterDataPoolingSize, bool sampleCacheActive)
        {
            CacheSize = cacheSize;
            SampleCacheSize = sampleCacheSize;
            PercentageToKeepFree = percentageToKeepFree;
            PercentageToFree = percentageToFree;
            MaximumSlotSize = maximumSlotSize;
            PartExpiryInMilliSeconds = partExpiryInMilliSeconds;
            MaximumTimeInMemoryBeforeFlushingInSeconds = maximumTimeInMemoryBeforeFlushingInSeconds;
            MaximumTimeInMemoryBeforeFreeingInSeconds = maximumTimeInMemoryBeforeFreeingInSeconds;
            ObjectPoolingSize = objectPoolingSize;
            ParameterDataPoolingSize = parameterDataPoolingSize;
            SampleCacheActive = sampleCacheActive;
        }

        /// <summary>
        /// Gets the requested size of the cache in megabytes that should not be exceeded.
        /// </summary>
        /// <value>The size of the cache.</value>
        public int CacheSize { get; private set; }

        /// <summary>
        /// Gets the requested size of the sample cache in megabytes that should not be exceeded.
        /// </summary>
        /// <value>The size of the sample cache.</value>
        public int SampleCacheSize { get; private set; }

        /// <summary>
        /// Gets whether the sample cache is active.
        /// </summary>
        /// <value>A boolean indicating whether the sample cache is active.</value>
        public bool SampleCacheActive { get; private set; }

        /// <summary>
        /// Gets the requested size of the object pooling in megabytes that should not be exceeded.
        /// </summary>
        /// <value>The size of the object pooling.</value>
        public int ObjectPoolingSize { get; private set; }

        /// <summary>
        /// Gets the requested size of the parameter data pooling in megabytes that should not be exceeded.
        /// </summary>
        /// <value>The size of the parameter data pooling.</value>
        public int ParameterDataPoolingSize { get; private set; }

        /// <summary>
        /// Gets the requested percentage of data to keep in relation to the CacheSize.
        /// </summary>
        /// <value>The percentage of data to keep free in the cache.</value>
        public int PercentageToKeepFree { get; private set; }

        /// <summary>
        /// Gets the requested percentage of data to remove when cache requires room to be made.
        /// </summary>
        /// <value>The percentage of data to remove when the cache is full.</value>
        public int PercentageToFree { get; private set; }

        /// <summary>
        /// Gets the maximum size of an individual cache entry in bytes.
        /// </summary>
        /// <value>The maximum size of an individual cache entry.</value>
        public int MaximumSlotSize { get; private set; }
        /// <summary>
        /// Gets the maximum delay in milliseconds for a data part to remain active before expiring.
        /// </summary>
        /// <value>The maximum life of a cache part.</value>
        public int PartExpiryInMilliSeconds { get; private set; }
        /// <summary>
        /// Gets the maximum time in seconds data will exist in the cache before flushing or removed depending on analysis pending state.
        /// </summary>
        /// <value>The maximum time in memory.</value>
        public int MaximumTimeInMemoryBeforeFlushingInSeconds { get; private set; }
        /// <summary>
        /// Gets the maximum time in seconds data will exist in the cache before removal irrespective of analysis pending state.
        /// </summary>
        /// <value>The maximum time in memory before freeing.</value>
        public int MaximumTimeInMemoryBeforeFreeingInSeconds { get; private set; }


        /// <summary>
        /// Rebuilds the settings from a name/value list: any name not present keeps its default,
        /// and unknown names are ignored. A value whose runtime type does not match the cast (for
        /// example a long stored under an int name) throws InvalidCastException.
        /// </summary>
        private void Populate(List<Setting> settings)
        {
            // Every local starts at its class default, so a partial list such as only CacheSize =
            // 2048 still yields 2048 with all other values at their defaults.
            var cacheSize = DefaultCacheSizeInMb;
            var sampleCacheSize = DefaultSampleCacheSizeInMb;
            var sampleCacheActive = DefaultSampleCacheActive;
            var objectPoolingSize = DefaultObjectPoolingSize;
            var parameterDataPoolingSize = DefaultParameterDataPoolingSize;
            var percentageToFree = DefaultPercentageToFree;
            var percentageToKeepFree = DefaultPercentageToKeepFree;
            var maximumSlotSize = DefaultMaximumSlotSize;
            var partExpiryInMilliSeconds = DefaultPartExpiryInMilliSeconds;
            var maximumTimeInMemoryBeforeFlushingInSeconds = DefaultMaximumTimeInMemoryBeforeFlushingInSeconds;
            var maximumTimeInMemoryBeforeFreeingInSeconds = DefaultMaximumTimeInMemoryBeforeFreeingInSeconds;

            // A null list is not an error; it leaves every value at its default.
            if (settings != null)
            {
                foreach (var setting in settings)
                {
                    switch (setting.Name)
                    {
                        case CacheSizeSetting: cacheSize = (int)setting.Value;
                            break;
                        case SampleCacheSizeSetting: sampleCacheSize = (int)setting.Value;
                            break;
                        case SampleCacheActiveSetting: sampleCacheActive = (bool)setting.Value;
                            break;
                        case ObjectPoolingSizeSetting: objectPoolingSize = (int)setting.Value;
                            break;
                        case ParameterDataPoolingSizeSetting: parameterDataPoolingSize = (int)setting.Value;
                            break;
                        case PercentageToKeepFreeSetting: percentageToKeepFree = (int)setting.Value;
                            break;
                        case PercentageToFreeSetting: percentageToFree = (int)setting.Value;
                            break;
                        case MaximumSlotSizeSetting: maximumSlotSize = (int)setting.Value;
                            break;
                        case PartExpiryInMilliSecondsSetting: partExpiryInMilliSeconds = (int)setting.Value;
                            break;
                        case MaximumTimeInMemoryBeforeFlushingInSecondsSetting: maximumTimeInMemoryBeforeFlushingInSeconds = (int)setting.Value;
                            break;
                        case MaximumTimeInMemoryBeforeFreeingInSecondsSetting: maximumTimeInMemoryBeforeFreeingInSeconds = (int)setting.Value;
                            break;
                        default:
                            break;
                    }
                }
            }
            MaximumTimeInMemoryBeforeFreeingInSeconds = maximumTimeInMemoryBeforeFreeingInSeconds;
            CacheSize = cacheSize;
            SampleCacheSize = sampleCacheSize;
            SampleCacheActive = sampleCacheActive;
            ObjectPoolingSize = objectPoolingSize;
            ParameterDataPoolingSize = parameterDataPoolingSize;
            PercentageToFree = percentageToFree;
            PercentageToKeepFree = percentageToKeepFree;
            MaximumSlotSize = maximumSlotSize;
            PartExpiryInMilliSeconds = partExpiryInMilliSeconds;
            MaximumTimeInMemoryBeforeFlushingInSeconds = maximumTimeInMemoryBeforeFlushingInSeconds;
        }

        /// <summary>
        /// Gets a collection of properties representing the settings in the current CacheSettings object.
        ///<remarks>Properties used to populate the UI</remarks>
        /// </summary>
        /// <returns>Returns a list of the current configuration settings</returns>
        public List<Setting> GetSettings()
        {
            // This output must use the same names that Populate reads back. Each value's runtime
            // type (int or bool) decides which SettingsType the registry store records for it.
            return new List<Setting> { new Setting(CacheSizeSetting, CacheSizeSetting, CacheSize, false),
                new Setting(SampleCacheSizeSetting, SampleCacheSizeSetting, SampleCacheSize, false),
                new Setting(ObjectPoolingSizeSetting, ObjectPoolingSizeSetting, ObjectPoolingSize, false),
                new Setting(ParameterDataPoolingSizeSetting, ParameterDataPoolingSizeSetting, ParameterDataPoolingSize, false),
                new Setting(PercentageToKeepFreeSetting, PercentageToKeepFreeSetting, PercentageToKeepFree, false),
                new Setting(PercentageToFreeSetting, PercentageToFreeSetting, PercentageToFree, false),
                new Setting(MaximumSlotSizeSetting, MaximumSlotSizeSetting, MaximumSlotSize, false),
                new Setting(PartExpiryInMilliSecondsSetting, PartExpiryInMilliSecondsSetting, PartExpiryInMilliSeconds,false),
                new Setting(MaximumTimeInMemoryBeforeFlushingInSecondsSetting, MaximumTimeInMemoryBeforeFlushingInSecondsSetting, MaximumTimeInMemoryBeforeFlushingInSeconds, false),
                new Setting(MaximumTimeInMemoryBeforeFreeingInSecondsSetting, MaximumTimeInMemoryBeforeFreeingInSecondsSetting, MaximumTimeInMemoryBeforeFreeingInSeconds, false),
                new Setting(SampleCacheActiveSetting, SampleCacheActiveSetting, SampleCacheActive, false)
            };
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // SampleCacheActive and MaximumTimeInMemoryBeforeFreeingInSeconds are not included in
            // this text.
            return string.Format("CacheSize: {0}, SampleCacheSize: {1}, ObjectPoolingSize: {2}, ParameterDataPoolingSize: {3}, PercentageToKeepFree: {4}, PercentageToFree: {5}, MaximumSlotSize: {6}, PartExpiryInMilliSeconds: {7}, MaximumTimeInMemoryBeforeFlushingInSeconds: {8}", CacheSize, SampleCacheSize, ObjectPoolingSize, ParameterDataPoolingSize, PercentageToKeepFree, PercentageToFree, MaximumSlotSize, PartExpiryInMilliSeconds, MaximumTimeInMemoryBeforeFlushingInSeconds);
        }
    }
}
