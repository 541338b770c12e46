/*
 * Empty subclass that gives a second CompositePresentationEvent with payload T its own distinct
 * type.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events;

internal class EntityRemovedEvent<T> : CompositePresentationEvent<T> { }
