using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The text form of a session reference, as it is put on the clipboard:
    /// a first line "ZenteRix session reference", a line "Workbook: name" (the workbook the set was copied from), a line
    /// "Set: name" (the set's display name), then a line "Session: n&lt;TAB&gt;key&lt;TAB&gt;connection string" for each session of the set,
    /// n being the number of its composite session in the set (1, 2, ...; a composite session's sessions in its order).
    /// </summary>
    public static class SessionReferenceText
    {
        private const string Header = "ZenteRix session reference";
        private const string WorkbookLine = "Workbook: ";
        private const string SetLine = "Set: ";
        private const string SessionLine = "Session: ";

        public static string Write(string workbookName, ICompositeSessionContainerController set)
        {
            var lines = new List<string> { Header, WorkbookLine + workbookName, SetLine + set.DisplayName };
            var number = 1;
            foreach (var compositeSession in set.CompositeSessions)
            {
                lines.AddRange(compositeSession.SessionControllers.Select(s => $"{SessionLine}{number}\t{s.Key}\t{s.SessionSummary.ConnectionString}"));
                number++;
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Reads the sessions of a reference, grouped by composite session in their order; false with the reason for a text that is not one.
        /// </summary>
        public static bool TryRead(string text, out IList<IList<(SessionKey Key, string ConnectionString)>> compositeSessions, out string reason)
        {
            compositeSessions = null;
            var lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).ToList();
            while (lines.Count > 0 && lines[^1].Length == 0)
            {
                lines.RemoveAt(lines.Count - 1);
            }

            if (lines.Count < 4 || lines[0] != Header || !lines[1].StartsWith(WorkbookLine, StringComparison.Ordinal) || !lines[2].StartsWith(SetLine, StringComparison.Ordinal))
            {
                reason = $"the text does not start with the lines \"{Header}\", \"{WorkbookLine}\", \"{SetLine}\" and a session";
                return false;
            }

            var sessions = new List<(int Number, SessionKey Key, string ConnectionString)>();
            foreach (var line in lines.Skip(3))
            {
                var fields = line.StartsWith(SessionLine, StringComparison.Ordinal) ? line.Substring(SessionLine.Length).Split('\t', 3) : Array.Empty<string>();
                if (fields.Length != 3 || !int.TryParse(fields[0], out var number) || !Guid.TryParse(fields[1], out var key) || fields[2].Length == 0)
                {
                    reason = $"\"{line}\" is not a session line";
                    return false;
                }

                sessions.Add((number, new SessionKey(key), fields[2]));
            }

            compositeSessions = sessions.GroupBy(s => s.Number)
                .Select(g => (IList<(SessionKey, string)>)g.Select(s => (s.Key, s.ConnectionString)).ToList())
                .ToList();
            reason = null;
            return true;
        }
    }
}
