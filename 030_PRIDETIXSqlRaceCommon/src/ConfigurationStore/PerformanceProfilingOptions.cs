using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents the configurable settings for PerformanceProfiling
    /// </summary>
    internal class PerformanceProfilingOptions
    {
        public const string EncryptionKey = "<performance-profiling-options-encryption-key>"; // Changing this will prevent existing configuration data from being read.
        public const string SubscriptionToken = "3E494D0F-F659-4A95-9919-035991E8E542";
        public const string Name = "PerformanceProfilingOptions";
        const string ProfilingKindName = "ProfilingKind";

        public PerformanceProfilingOptions(IEnumerable<Setting> settings)
        {
            Populate(settings);
        }

        public ProfileKind ProfilingKind { get; set; }

        public PerformanceProfilingOptions(ProfileKind profilingKind)
        {
            ProfilingKind = profilingKind;
        }

        private void Populate(IEnumerable<Setting> settings)
        {
            if (settings == null)
            {
                return;
            }

            // The kind is reset to the enum default before searching, so a list that has no
            // ProfilingKind entry still gives a defined value. A null list skips this reset.
            ProfilingKind = default(ProfileKind); //Set this as default as we always want it to be present

            foreach (var setting in from setting in settings
                                    where setting.Name == ProfilingKindName
                                    select setting)
            {
                // Only the first matching entry is used. A name that is not a ProfileKind member
                // makes Enum.Parse throw ArgumentException.
                ProfilingKind = (ProfileKind)System.Enum.Parse(typeof(ProfileKind), setting.Value.ToString());
                return;
            }
        }

        /// <summary>
        /// Gets a collection of key/value pairs representing the settings in the current PerformanceProfilingOptions object. used to populate the UI
        /// </summary>
        /// <returns>Returns the current settings as a list</returns>
        public List<Setting> GetSettings()
        {
            // The kind is written as its enum name, which is the form Enum.Parse expects on
            // reload.
            return new List<Setting>
                    {
                        new Setting(ProfilingKindName, ProfilingKindName, ProfilingKind.ToString(), false)
                    };
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("ProfilingKind: {0}", ProfilingKind);
        }

    }
}
