/*
 * Turns configuration buffers paired with session bindings into mounted configurations, one result
 * per input whose format is not NotMounted. NotMounted inputs are logged as warnings and skipped.
 * Of2 buffers are deserialized from UTF-8 JSON into a Configuration. FastConfig buffers go to the
 * mounted-configuration factory along with the shared fast config cache.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SELNEVO.Configuration;
using SELNEVO.Configuration.Json;
using SELNEVO.FFC.Cache;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Config;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using Newtonsoft.Json;

namespace PRIDETIX.SqlRace.RTA;

internal sealed class RTAConfigMounter
{
    private readonly IFastConfigCache fastConfigCache;

    public RTAConfigMounter(IFastConfigCache fastConfigCache)
    {
        this.fastConfigCache = fastConfigCache;
    }

    /// <summary>
    /// This is a lazy iterator: nothing is mounted until enumeration, and each enumeration runs the
    /// loop again. Formats other than Of2 and FastConfig yield a null configuration instead of
    /// being skipped.
    /// </summary>
    public IEnumerable<(SessionConfigBinding Binding, IMountedConfiguration Configuration)> MountConfigs(
        IEnumerable<(SessionConfigBinding Binding, ConfigData Configuration)> configs)
    {
        foreach (var (sessionBinding, data) in configs)
        {
            if (data.Format == ConfigFormat.NotMounted)
            {
                Log.Warn("RTA missing config: " + sessionBinding.Identifier);
                continue;
            }

            yield return (sessionBinding, MountConfig(sessionBinding.Identifier, data));
        }
    }

    private IMountedConfiguration MountConfig(string identifier, ConfigData configData)
    {
        return configData.Format switch
        {
            ConfigFormat.Of2 => MountJsonConfig(identifier, "RTA", configData.Buffer),
            ConfigFormat.FastConfig => MountFastConfig(identifier, configData.Buffer),
            _ => null
        };
    }

    private IMountedConfiguration MountFastConfig(string identifier, ReadOnlyMemory<byte> buffer)
    {
        // Copies the buffer into a new array, since the factory takes a byte array rather than
        // memory.
        return MountedConfiguration.FromFastConfiguration(identifier, 0u, buffer.ToArray(), fastConfigCache);
    }

    private IMountedConfiguration MountJsonConfig(string identifier, string type, ReadOnlyMemory<byte> buffer)
    {
        var serializer = new JsonSerializer();
        serializer.Converters.Add(new ConfigurationJsonConverter());

        Configuration config;
        var pool = ArrayPool<byte>.Shared;
        // Rent may hand back an array longer than requested, so the stream below is limited to
        // buffer.Length bytes.
        var rent = pool.Rent(buffer.Length);
        try
        {
            buffer.CopyTo(rent.AsMemory());
            // The reader is disposed at the end of the try block, before the finally returns the
            // rented array it reads from.
            using var reader = new JsonTextReader(new StreamReader(new MemoryStream(rent, 0, buffer.Length), Encoding.UTF8));
            config = serializer.Deserialize<Configuration>(reader);
        }
        finally
        {
            pool.Return(rent);
        }

        // An empty buffer deserializes to null, which is reported as an IOException naming the
        // configuration.
        if (config is null)
        {
            throw new IOException("Can't mount JSON configuration: '" + identifier + "' (likely due to the RTA service returning an empty buffer)");
        }

        return MountedConfiguration.FromConfiguration(identifier, type, 0u, config);
    }
}
