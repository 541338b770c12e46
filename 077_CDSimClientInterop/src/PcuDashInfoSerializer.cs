using CDSimClient.Interop.Interfaces;
using CDSimClient.Interop.Pcu;

using System.Xml.Serialization;

namespace CDSimClient.Interop;

/// <summary>
/// Reads the PCU dashes from PcuDashInfos.xml beside this assembly. A missing, unreadable or
/// malformed file, or one whose dashes lack a name or an extension or repeat a name, gives no
/// dashes.
/// </summary>
public sealed class PcuDashInfoSerializer : IPcuDashInfoSerializer
{
    private const string FileName = "PcuDashInfos.xml";

    private readonly string filePath;

    public PcuDashInfoSerializer()
        : this(Path.Combine(Path.GetDirectoryName(typeof(PcuDashInfoSerializer).Assembly.Location) ?? AppContext.BaseDirectory, FileName))
    {
    }

    internal PcuDashInfoSerializer(string filePath)
    {
        this.filePath = filePath;
    }

    public PcuDashInfos LoadPcuDashInfos()
    {
        try
        {
            if (File.Exists(filePath))
            {
                using var stream = File.OpenRead(filePath);
                if (new XmlSerializer(typeof(PcuDashInfos)).Deserialize(stream) is PcuDashInfos infos && IsWellFormed(infos))
                {
                    return infos;
                }
            }
        }
        catch (Exception exception) when (exception is InvalidOperationException or IOException or UnauthorizedAccessException)
        {
            // Deserialize reports malformed XML as InvalidOperationException; the defaults apply.
        }

        return CreateDefaults();
    }

    /// <summary>
    /// Callers key the dashes by DisplayName and their raw files by RawFileExtension, and take the
    /// first dash as the default one.
    /// </summary>
    private static bool IsWellFormed(PcuDashInfos infos)
    {
        var list = infos.PcuDashInfosList;
        return list is { Count: > 0 }
               && list.All(info => info is not null
                                   && !String.IsNullOrWhiteSpace(info.DisplayName)
                                   && !String.IsNullOrWhiteSpace(info.RawFileExtension))
               && list.Select(info => info.DisplayName).Distinct().Count() == list.Count;
    }

    /// <summary>
    /// No dashes: the tree embeds no dash definitions, so until a file names them there is no dash
    /// to simulate.
    /// </summary>
    private static PcuDashInfos CreateDefaults()
    {
        return new PcuDashInfos();
    }
}
