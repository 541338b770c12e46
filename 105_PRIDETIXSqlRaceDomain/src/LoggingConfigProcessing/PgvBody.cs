/*
 * Holds the sections of a parsed PGV body: conversions, measured parameters, groups, errors,
 * events and system constants.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class PgvBody
    {
        internal IEnumerable<Conversion> Conversions { get; set; }
        internal IEnumerable<MeasParameter> Parameters { get; set; }
        internal IEnumerable<Group> Groups { get; set; }
        internal IEnumerable<Error> Errors { get; set; }
        internal IEnumerable<Event> Events{ get; set; }
        internal SystemConstants SystemConstants { get; set; }

        public override string ToString()
        {
            // The counts come from enumerating each sequence again on every call.
            return $"Conversions: {Conversions.Count()}, Parameters: {Parameters.Count()}, ParameterGroups: {Groups.Count()}, Errors: {Errors.Count()}, Events: {Events.Count()}";
        }
    }
}
