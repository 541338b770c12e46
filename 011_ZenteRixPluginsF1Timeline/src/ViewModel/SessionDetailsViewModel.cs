/*
 * Builds the list of session detail entries a user can pick from; each entry is a TupleEx with a
 * name, a selected flag and a member type. SetSessionsDetailsDefaults combines the sorted session
 * property names with a fixed list of session summary names. It then marks entries as selected
 * from a comma-separated saved string and finally fills SessionDetails in name order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public class SessionDetailsViewModel
    {
        public ObservableCollection<TupleEx> SessionDetails { get; set; }
        public int MaxSelectedProperties { get; set; }
        public List<string> SessionsDetailsSavedKeys { get; set; }
        internal static readonly List<string> SessionPropertiesItems;
        internal static readonly List<string> SessionSummaryItems;

        static SessionDetailsViewModel()
        {
            SessionPropertiesItems = new List<string>()
            {
                "Car", "Chassis number", "Circuit", "DataSourceRoot", "Date of recording",
                "Driver", "ECU Serial No.", "ECU Version", "Engine Description",
                "Extra notes", "Fastest Lap", "FriendlyName", "LapCount", "Note 1", "Note 2", "Pit Lane Trigger",
                "Race/Test", "Run", "RunType", "Session Description", "Session File",
                "Session Name", "Session Number", "Unit Data Source", "Weather"
            };

            // These summary names are offered for every session, whatever properties it has.
            SessionSummaryItems = new List<string>() { "End Time", "Identifier", "Key", "Laps", "Session Type", "Start Time", "State", "Time of Recording" };
        }

        internal SessionDetailsViewModel()
        {
            SessionsDetailsSavedKeys = new List<string>();
            SessionDetails = new ObservableCollection<TupleEx>();
        }

        /// <summary>
        /// Call once per instance: SessionsDetailsSavedKeys and SessionDetails are appended to and
        /// never cleared, so a second call would duplicate entries.
        /// </summary>
        public void SetSessionsDetailsDefaults(string sessionsDetailsDefaults, List<string> sessionsPropertyNames, int maxSelectedProperties)
        {
            MaxSelectedProperties = maxSelectedProperties;
            var items = new ObservableCollection<TupleEx>();

            //Add Session Properties items
            foreach (var propertyName in sessionsPropertyNames.OrderBy(x => x))
            {
                var tuple = new TupleEx()
                {
                    IsSelected = false,
                    Name = propertyName,
                    MemberType = SessionMemberType.SessionProperties
                };

                items.Add(tuple);
            }
            
            //Add Session Summary items
            foreach (var sessionSummaryItem in SessionSummaryItems)
            {
                var tuple = new TupleEx()
                {
                    IsSelected = false,
                    Name = sessionSummaryItem,
                    MemberType = SessionMemberType.SessionSummary
                };

                items.Add(tuple);
            }

            //Create the saved Keys from the config set, ensuring to remove whitespace, so we cna store the saved items as collection.
            foreach (var key in sessionsDetailsDefaults.Split(','))
            {
                // Blank pieces are dropped and the rest are trimmed, so "Driver, ,Circuit," yields
                // Driver and Circuit.
                if (key.Trim() != "")
                {
                    SessionsDetailsSavedKeys.Add(key.Trim());
                }
            }

            //If saved key in available Config set, then make it selected.
            foreach (var selected in SessionsDetailsSavedKeys)
            {
                //Find set for Config key in available items
                var selectedIndex = items.FindIndex(x => x.Name == selected);

                // An exact, case-sensitive name match selects that entry directly.
                if (selectedIndex >= 0)
                {
                    items[selectedIndex].IsSelected = true;
                }
                else
                {
                    var keyFound = false;

                    //If not found, check with whitespace and case ignored.
                    foreach (var item in items)
                    {
                        // The fallback ignores spaces and case, so a saved "sessionname" selects
                        // "Session Name". Only the first matching entry is selected.
                        if (item.Name.Trim().Replace(" ", "").ToLower() == selected.Trim().Replace(" ", "").ToLower())
                        {
                            item.IsSelected = true;
                            keyFound = true;
                            break; //break the foreach look if found.
                        }
                    }
                    
                    // A saved key with no matching entry is still added, selected and flagged
                    // IsSavedInConfig with the default SessionProperties member type, so it stays
                    // in the list.
                    if (!keyFound)
                        items.Add(new TupleEx() { Name = selected, IsSelected = true, IsSavedInConfig = true });
                }
            }
            
            //Order it by name
            foreach (var item in items.OrderBy(x => x.Name))
                SessionDetails.Add(item);
        }
    }
}
