/*
 * Tells circuit file formats apart by comparing the provider's extension with the two constants,
 * exactly and case-sensitively.
 */
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Api;
using ZenteRix.Api.Properties;

namespace ZenteRix.Plugins.Circuit.Common
{
    public static class CircuitConstants
    {
        public const string A9CircuitFileExtension = ".ckt";
        public const string A10CircuitFileExtension = ".cktx";
        public const double DefaultRotationAngle = -90.0;
        
        public static bool IsLegacyFileFormat(IFileSystemProvider fileSystemProvider, string filePath)
        {
            return fileSystemProvider.GetExtension(filePath) == A9CircuitFileExtension;
        }

        /// <summary>
        /// Both path checks are false for any other extension.
        /// </summary>
        public static bool IsA10FileFormat(IFileSystemProvider fileSystemProvider, string filePath)
        {
            return fileSystemProvider.GetExtension(filePath) == A10CircuitFileExtension;
        }

        /// <summary>
        /// Null circuit data counts as not legacy instead of throwing; otherwise its File is
        /// checked.
        /// </summary>
        public static bool IsLegacyFileFormat(IFileSystemProvider fileSystemProvider, CircuitData circuitData)
        {
            return circuitData != null && fileSystemProvider.GetExtension(circuitData.File) == A9CircuitFileExtension;
        }
    }
}
