/*
 * Declares composite presentation events: AssemblyAddedEvent carries an assembly file path, and
 * ModelsLoadedEvent carries only plain EventArgs.
 */
using PRIDETIX.SqlRace.Common.Events;
using System;

namespace PRIDETIX.SqlRace.DataServices.Interfaces.Events;

public class AssemblyAddedEvent : CompositePresentationEvent<AssemblyAddedEventArgs>
{ }

public class AssemblyAddedEventArgs : EventArgs
{
    public string FilePath { get; set; }
}

public class ModelsLoadedEvent : CompositePresentationEvent<EventArgs>
{ }
