namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

/// <summary>
/// A function file's path with its text.
/// </summary>
public sealed class TextFile
{
    public TextFile(string path, string content)
    {
        Path = path;
        Content = content;
    }

    public string Path { get; }

    public string Content { get; }
}
