/*
 * Parses a plain-text report into titled sections and key/value property blocks, and can write
 * them back to a StringBuilder. Text comes either from the file path given to the constructor or
 * from a string, through the static Parse overloads. Parsing splits the text into blocks under
 * underlined titles, runs any KnownSections handler for each block, then calls OnParse. Derived
 * classes set KnownSections before parsing and can route sections to OnProcessProperties, whose
 * blocks are read back with GetProperties and GetPropertyValue. State accumulates in the instance,
 * so a second parse appends blocks.
 */
using System.Text;
using static ZenteRix.Diagnostics.Tracer.ReportWriter;

namespace ZenteRix.Diagnostics;

public abstract class ReportBase
{
    readonly string reportPath;
    /// <summary>
    /// Property blocks per section name. Each handled block becomes one dictionary, and the
    /// dictionaries are kept in parse order.
    /// </summary>
    readonly Dictionary<string, List<Dictionary<string, string>>> properties = new();
    /// <summary>
    /// Raw content lines per section title. A title seen more than once gets one inner list per
    /// occurrence.
    /// </summary>
    readonly Dictionary<string, List<List<string>>> sections = new();

    /// <summary>
    /// ReportName is set only for a non-blank path, so reports parsed from a string have a null
    /// name.
    /// </summary>
    protected ReportBase(string path = null)
    {
        reportPath = path;
        if (!string.IsNullOrWhiteSpace(reportPath))
        {
            ReportName = Path.GetFileNameWithoutExtension(reportPath);
        }
    }

    /// <summary>
    /// Maps a section title to a handler that is called once per block with that title. When this
    /// is null, no handlers run.
    /// </summary>
    protected IReadOnlyDictionary<string, Action<string, List<string>>> KnownSections { get; set; }

    public string ReportName { get; }

    /// <summary>
    /// Writes every raw section first and then every property block, each under a title numbered
    /// per name from zero. For example, a title seen twice gives Section: Info(0) and Section:
    /// Info(1). A blank line comes before each block whenever the builder already holds text,
    /// including text the caller put there.
    /// </summary>
    public void DumpReport(StringBuilder reportText)
    {
        foreach (var section in sections)
        {
            int i = 0;
            foreach (var block in section.Value)
            {
                if (reportText.Length > 0)
                {
                    reportText.AppendLine();
                }

                AppendTitle(reportText, $"Section: {section.Key}({i++})");
                foreach (string line in block)
                {
                    reportText.AppendLine(line);
                }
            }
        }

        foreach (var property in properties)
        {
            int i = 0;
            foreach (var block in property.Value)
            {
                if (reportText.Length > 0)
                {
                    reportText.AppendLine();
                }

                AppendTitle(reportText, $"Properties: {property.Key}({i++})");
                foreach (var data in block)
                {
                    // The Key: Value form is the same shape that ParseProperty reads back.
                    reportText.AppendLine($"{data.Key}: {data.Value}");
                }
            }
        }
    }

    /// <summary>
    /// Yields nothing for an unknown section name. Otherwise it yields the stored dictionaries in
    /// parse order.
    /// </summary>
    public IEnumerable<IReadOnlyDictionary<string, string>> GetProperties(string sectionName)
    {
        if (!properties.TryGetValue(sectionName, out var propertyName))
        {
            yield break;
        }

        foreach (var property in propertyName)
        {
            yield return property;
        }
    }

    public static string GetPropertyValue(IReadOnlyDictionary<string, string> propertySection, string name)
    {
        if (propertySection.TryGetValue(name, out string value))
        {
            return value;
        }
        // ParseProperty never stores empty values, so an empty result means the key is absent.
        return string.Empty;
    }

    public IEnumerable<string> GetSectionNames()
    {
        return sections.Keys;
    }

    public IEnumerable<IReadOnlyList<string>> GetSections(string sectionName)
    {
        if (!sections.TryGetValue(sectionName, out var sectionContent))
        {
            yield break;
        }

        foreach (var block in sectionContent)
        {
            yield return block;
        }
    }

    /// <summary>
    /// Hook that runs last in Parse, after sections are split and handlers have run.
    /// </summary>
    protected virtual void OnParse()
    {
    }

    /// <summary>
    /// Builds one new dictionary from a block's lines and appends it under sectionName. Its
    /// parameter types let it be registered as a KnownSections action.
    /// </summary>
    protected void OnProcessProperties(string sectionName, IReadOnlyList<string> lines)
    {
        if (!this.properties.TryGetValue(sectionName, out var properties))
        {
            properties = new();
            this.properties.Add(sectionName, properties);
        }

        var newProperty = new Dictionary<string, string>();
        foreach (string line in lines)
        {
            ParseProperty(newProperty, line);
        }
        properties.Add(newProperty);
    }

    /// <summary>
    /// Reads the file at the constructor's path. Any exception, such as a missing file, a null path
    /// or a failing handler, is swallowed and gives false.
    /// </summary>
    protected static bool Parse(ReportBase report)
    {
        try
        {
            string[] lines = File.ReadAllLines(report.reportPath);
            report.Parse(lines);
            return true;
        }
        catch
        {
            // Failed
        }
        return false;
    }

    protected static bool Parse(ReportBase report, string reportText)
    {
        try
        {
            var lines = StringToLines(reportText).ToList();
            report.Parse(lines);
            return true;
        }
        catch
        {
            // Failed
        }
        return false;
    }

    /// <summary>
    /// The order matters: handlers need the split sections, and OnParse should see the handlers'
    /// results.
    /// </summary>
    void Parse(IReadOnlyList<string> lines)
    {
        ParseSections(lines);
        ProcessSections();
        OnParse();
    }

    /// <summary>
    /// Splits at the first colon, so Time: 12:30 gives key Time and value 12:30. A line with no
    /// colon, or with the colon first, is ignored. Empty values are dropped, and the first
    /// occurrence of a key wins.
    /// </summary>
    static void ParseProperty(IDictionary<string, string> propertySection, string line)
    {
        int endIndex = line.IndexOf(':');
        if (endIndex <= 0)
        {
            return;
        }

        string propertyName = line.Substring(0, endIndex).Trim();
        string propertyValue = line.Substring(endIndex + 1).Trim();
        if (!string.IsNullOrEmpty(propertyName) && !propertySection.ContainsKey(propertyName) && !string.IsNullOrEmpty(propertyValue))
        {
            propertySection.Add(propertyName, propertyValue);
        }
    }

    /// <summary>
    /// A non-blank line followed by a line that starts and ends with = opens a new block under that
    /// line's text as title. Later non-blank lines join that block until the next title. For
    /// example, Info / ==== / A: 1 / Info / ==== / B: 2 yields sections[Info] = [[A: 1], [B: 2]].
    /// </summary>
    void ParseSections(IReadOnlyList<string> lines)
    {
        List<string> block = null;
        int i = 0;
        while (i < lines.Count)
        {
            string currentLine = lines[i++];
            if (string.IsNullOrWhiteSpace(currentLine))
            {
                continue;
            }

            // A candidate title on the last line has no underline after it, so it is treated as
            // content.
            if (i < lines.Count)
            {
                string nextLine = lines[i];
                if (nextLine.StartsWith("=", StringComparison.Ordinal) && nextLine.EndsWith("=", StringComparison.Ordinal))
                {
                    // This is a block
                    if (!sections.TryGetValue(currentLine, out var section))
                    {
                        section = new();
                        sections.Add(currentLine, section);
                    }
                    block = new();
                    section.Add(block);
                    // Skips the underline so it is not stored as content.
                    ++i;
                    continue;
                }
            }

            // Lines before the first title are dropped because block is still null.
            block?.Add(currentLine);
        }
    }

    void ProcessSections()
    {
        foreach (var section in sections)
        {
            // Sections with no registered handler remain available only as raw lines.
            if (KnownSections != null && KnownSections.TryGetValue(section.Key, out var action))
            {
                foreach (var block in section.Value)
                {
                    action(section.Key, block);
                }
            }
        }
    }
}
