using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

/// <summary>
/// An .xfn function file's path with its XML document.
/// </summary>
public sealed class XmlFile
{
    public XmlFile(string path, XDocument content)
    {
        Path = path;
        Content = content;
    }

    public string Path { get; }

    public XDocument Content { get; }
}
