using System;
using Microsoft.Win32;

namespace ZenteRix.Api
{
    /// <summary>
    /// <see cref="IRegistryAdapter"/> over the Windows registry; where there is no registry, no value is found.
    /// </summary>
    public sealed class RegistryAdapter : IRegistryAdapter
    {
        public RegistryKeyType BaseRegistryKey { get; set; }

        public string SubKey { get; set; }

        public bool ReadValue(string valueName, out string value)
        {
            value = null;
            if (!OperatingSystem.IsWindows() || string.IsNullOrEmpty(SubKey))
            {
                return false;
            }

            var baseKey = BaseRegistryKey == RegistryKeyType.LocalMachine ? Registry.LocalMachine : Registry.CurrentUser;
            using (var key = baseKey.OpenSubKey(SubKey))
            {
                value = key?.GetValue(valueName)?.ToString();
            }

            return value != null;
        }
    }
}
