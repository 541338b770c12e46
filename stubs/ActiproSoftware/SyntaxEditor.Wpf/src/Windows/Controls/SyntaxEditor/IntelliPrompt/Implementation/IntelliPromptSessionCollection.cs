// Stand-in for Actipro's SyntaxEditor IntelliPrompt: the open sessions of an editor, one a session type.
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class IntelliPromptSessionCollection
    {
        private readonly Dictionary<string, IIntelliPromptSession> sessions = new Dictionary<string, IIntelliPromptSession>();

        public IIntelliPromptSession this[string sessionType] => sessions.TryGetValue(sessionType, out var session) ? session : null;

        /// <summary>A session opening closes the open one of its type.</summary>
        internal void Opened(IIntelliPromptSession session)
        {
            var open = this[session.SessionType];
            if (open != null && open != session)
                open.Close(true);
            sessions[session.SessionType] = session;
        }

        internal void Closed(IIntelliPromptSession session)
        {
            if (this[session.SessionType] == session)
                sessions.Remove(session.SessionType);
        }
    }
}
