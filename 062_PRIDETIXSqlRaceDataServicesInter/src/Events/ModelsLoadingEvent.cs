/*
 * Declares ModelsLoadingEvent, a composite presentation event whose payload is plain EventArgs.
 */
using PRIDETIX.SqlRace.Common.Events;
using System;

namespace PRIDETIX.SqlRace.DataServices.Interfaces.Events;

public class ModelsLoadingEvent : CompositePresentationEvent<EventArgs>
{ }
