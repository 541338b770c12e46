/*
 * Reads a value under the current user's registry hive as a string, returning null off Windows,
 * when the subkey is missing, or when the value is absent.
 */
using System;
using System.Runtime.Versioning;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using Microsoft.Win32;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities
{
    public sealed class RegistryUtilities : IRegistryUtilities
    {
        /// <summary>
        /// Checked once per instance, so the registry is never touched on other platforms.
        /// </summary>
        private readonly bool runningInWindows = OperatingSystem.IsWindows();

        public string? GetRegistryValueAsString(string subKeyPath, string key)
        {
            if (!runningInWindows)
            {
                return null;
            }

            // using disposes the key handle when the method returns.
            using var configKey = Registry.CurrentUser.OpenSubKey(subKeyPath);

            var value = configKey?.GetValue(key);
            return value?.ToString();
        }
    }
}
