/*
 * Supplies the nineteen default session details, which ConvertXmlStringToSessionDetails also
 * returns when its XML cannot be parsed.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.Recorders.Common.SessionDetails
{
    public static class SessionDetailsConstants
    {
        /// <summary>
        /// Builds a new list of new objects on every read, so a caller can edit or remove entries
        /// without changing what the next caller gets.
        /// </summary>
        public static IList<SessionDetail> DefaultSessionDetails
        {
            get
            {
                // Every entry has IsFixedDetail set, so CanDeleteSessionDetail is false for each
                // of them in the view model. Names and values pass through the SessionDetail
                // setters, which may set IsModified, and nothing here resets that flag. "%d/%m/%Y"
                // uses tokens that FormatDateInSessionIdentifier replaces, while "%r %n" holds
                // none that it handles.
                return new List<SessionDetail>
               {
                  new SessionDetail { SessionDetailName = "Session Description", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Session Name", SessionDetailValue = "%r %n", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Session Number", SessionDetailValue = "R1", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Driver", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Car", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Engine Description", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Circuit", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Weather", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Race/Test", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Pit Lane Trigger", SessionDetailValue = "None", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Lap Trigger Offset", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Note 1", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Note 2", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "ECU Version", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "ECU Serial No.", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Unit Data Source", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Extra Notes", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Chassis Number", SessionDetailValue = "", IsFixedDetail = true },
                  new SessionDetail { SessionDetailName = "Date of Recording", SessionDetailValue = "%d/%m/%Y", IsFixedDetail = true },
               };
            }
        }
    }
}
