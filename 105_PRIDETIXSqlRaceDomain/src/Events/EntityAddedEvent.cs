/*
 * Empty subclass that gives a CompositePresentationEvent with payload T its own distinct type.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events;

internal class EntityAddedEvent<T> : CompositePresentationEvent<T> { }
